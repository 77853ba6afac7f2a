using Lordaren.Core.Security;
using MediatR;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.DependencyInjection;

namespace Lordaren.InfraElevage.Tests;

/// <summary>
/// Joins the library as a host does: the registration on a database file of its own, the settings,
/// and each request sent through ISender in a scope of its own.
/// </summary>
public class TestHost : IDisposable
{
    private readonly ServiceProvider _provider;

    public TestHost()
    {
        Folder = Directory.CreateTempSubdirectory("infraelevage-").FullName;
        var services = new ServiceCollection().AddInfraElevage($"Data Source={Path.Combine(Folder, "test.db")}");
        services.Configure<SystemSettings>(s => s.AdGenericPassword = "Generic-AD-1");
        Configure(services);
        _provider = services.BuildServiceProvider(validateScopes: true);
    }

    /// <summary>A temporary folder, the database file's, removed at the end.</summary>
    public string Folder { get; }

    protected virtual void Configure(IServiceCollection services) { }

    public async Task<TResponse> Send<TResponse>(IRequest<TResponse> request)
    {
        using var scope = _provider.CreateScope();
        return await scope.ServiceProvider.GetRequiredService<ISender>().Send(request);
    }

    public T Get<T>() where T : notnull => _provider.CreateScope().ServiceProvider.GetRequiredService<T>();

    public void Dispose()
    {
        _provider.Dispose();
        SqliteConnection.ClearAllPools();
        Directory.Delete(Folder, true);
        GC.SuppressFinalize(this);
    }
}
