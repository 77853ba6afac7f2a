using System.IO.Abstractions;
using Lordaren.InfraElevage.Persistence;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

namespace Lordaren.InfraElevage;

public static class DependencyInjection
{
    /// <summary>
    /// Registers what a host needs to send this layer's commands and queries through ISender: the
    /// handlers, the mapper, the database at <paramref name="connectionString"/> with its repositories,
    /// and the file system. The host adds SystemSettings and BackendApiSettings through IOptions.
    /// </summary>
    public static IServiceCollection AddInfraElevage(this IServiceCollection services, string connectionString)
    {
        var assembly = typeof(DependencyInjection).Assembly;
        services.AddMediatR(c => c.RegisterServicesFromAssembly(assembly));
        services.AddSingleton<IMapper, Mapper>();
        services.AddSingleton<IFileSystem, FileSystem>();
        services.AddDbContext<InfraElevageDbContext>(o => o.UseSqlite(connectionString));
        foreach (var repository in assembly.GetTypes().Where(t => !t.IsAbstract && t.Name.EndsWith("Repository")))
        {
            foreach (var contract in repository.GetInterfaces().Where(i => i.Name == $"I{repository.Name}"))
            {
                services.AddScoped(contract, repository);
            }
        }

        return services;
    }
}
