// Stand-in for the maker's unpublished GallaTor domain library (GallaTor.Domain.Primitives):
// errors, results and the base of the strong ids.
using System.Collections.ObjectModel;

namespace GallaTor.Domain.Primitives;

public sealed record Error(string Code, string Message)
{
    public static readonly Error None = new(string.Empty, string.Empty);

    public static readonly Error NullValue = new("Error.NullValue", "The value is null.");
}

public class Result
{
    protected Result(bool isSuccess, Error error)
    {
        IsSuccess = isSuccess;
        Error = error;
    }

    public bool IsSuccess { get; }

    public Error Error { get; }

    public static Result Success() => new(true, Error.None);

    public static Result<TValue> Success<TValue>(TValue value) => new(value, true, Error.None);

    public static Result Failure(Error error) => new(false, error);

    public static Result<TValue> Failure<TValue>(Error error) => new(default, false, error);

    public static Result<TValue> Create<TValue>(TValue? value) =>
        value is null ? Failure<TValue>(Error.NullValue) : Success(value);

    public static Result<IReadOnlyCollection<TValue>> Create<TValue>(ReadOnlyCollection<TValue> value) =>
        Create<IReadOnlyCollection<TValue>>(value);
}

public class Result<TValue> : Result
{
    private readonly TValue? _value;

    protected internal Result(TValue? value, bool isSuccess, Error error) : base(isSuccess, error) => _value = value;

    public TValue Value => IsSuccess ? _value! : throw new InvalidOperationException($"A failed result has no value: {Error.Code}.");

    public static implicit operator Result<TValue>(TValue? value) => Create(value);
}

/// <summary>Base of the strong ids: an entity key held as a number.</summary>
public abstract record StrongId(int Value);
