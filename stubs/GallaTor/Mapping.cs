// Stand-in for the maker's unpublished GallaTor.Mapping library: the object mapper, handing on to Mapster.
using System.Collections;
using Mapster;

namespace GallaTor.Mapping;

public interface IMapper
{
    TDestination Map<TDestination>(object source);

    List<TDestination> MapList<TDestination>(IEnumerable source);
}

public sealed class Mapper : IMapper
{
    private readonly TypeAdapterConfig _config = new();

    // Names are matched whatever their case: Mapster would otherwise miss a record parameter such as BDLocale.
    public Mapper() => _config.Default.ShallowCopyForSameType(true).NameMatchingStrategy(NameMatchingStrategy.IgnoreCase);

    public TDestination Map<TDestination>(object source) => source.Adapt<TDestination>(_config);

    public List<TDestination> MapList<TDestination>(IEnumerable source) =>
        source.Cast<object>().Select(Map<TDestination>).ToList();
}
