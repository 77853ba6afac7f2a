/*
 * Creates an application from a command: the requested code is checked for existence first, then
 * the entity is built from the request's Nom and Code, inserted, and the stored entity is mapped
 * to the response. Each check returns a failed Result early, so the repository is written to only
 * when the code is free.
 */
using Lordaren.Authentication.Repositories;
using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Entities;
using GallaTor.Domain.Errors;
using GallaTor.Domain.Primitives;
using GallaTor.Domain.Repositories;
using GallaTor.Mapping;
using Lordaren.Authentication.DTOs;
using Lordaren.Authentication.Entities;
using Lordaren.Authentication.Errors;
using System;
using System.Threading.Tasks;

namespace Lordaren.InfraElevage.Auth.Applications;

internal class CreateApplicationCommandHandler : IAppCommandHandler<CreateApplicationCommand, Result<ApplicationResponse>>
{
    private readonly IApplicationRepository _applicationRepository;
    private readonly IMapper _mapper;

    public CreateApplicationCommandHandler(
        IApplicationRepository applicationRepository, 
        IMapper mapper)
    {
        _applicationRepository = applicationRepository;
        _mapper = mapper;
    }

    public async Task<Result<ApplicationResponse>> Handle(CreateApplicationCommand request, CancellationToken cancellationToken)
    {
        ApplicationRequest data = request.Data;

        if (await _applicationRepository.CodeExistsAsync(data.Code, cancellationToken))
        {
            return Result.Failure<ApplicationResponse>(AuthErrors.Application.CodeExists(data.Code));
        }

        Application newApp = Application.Create(data.Nom, data.Code);

        Application? resultEntity =
            await _applicationRepository.InsertGetEntityAsync(newApp, cancellationToken);

        // The insert reports failure by returning null rather than throwing here; that becomes a
        // SaveError for the Insert operation naming the unsaved entity.
        if (resultEntity == null)
        {
            return Result.Failure<ApplicationResponse>(EntityErrors.SaveError(RepositoryOperations.Insert, newApp));
        }

        return _mapper.Map<ApplicationResponse>(resultEntity);
    }
}
