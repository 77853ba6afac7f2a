/*
 * Updates an existing application: checks the new code against the repository, loads the entity by
 * id, applies Nom and Code through Update, saves it and maps the saved entity to a response. Every
 * guard returns a failed Result early, so nothing is written unless all of them pass.
 */
using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Entities;
using GallaTor.Domain.Errors;
using GallaTor.Domain.Primitives;
using GallaTor.Domain.Repositories;
using GallaTor.Mapping;
using Lordaren.Authentication.DTOs;
using Lordaren.Authentication.Entities;
using Lordaren.Authentication.Errors;
using Lordaren.Authentication.Repositories;

namespace Lordaren.InfraElevage.Auth.Applications;

internal class UpdateApplicationCommandHandler : IAppCommandHandler<UpdateApplicationCommand, Result<ApplicationResponse>>
{
    private readonly IApplicationRepository _applicationRepository;
    private readonly IMapper _mapper;

    public UpdateApplicationCommandHandler(
        IApplicationRepository applicationRepository,
        IMapper mapper)
    {
        _applicationRepository = applicationRepository;
        _mapper = mapper;
    }

    public async Task<Result<ApplicationResponse>> Handle(UpdateApplicationCommand request, CancellationToken cancellationToken)
    {
        ApplicationRequest data = request.Data;

        // The id is passed along with the code to the existence check. Because this check runs
        // before the lookup, an unknown id whose requested code is already taken yields
        // CodeExists, not NotFound.
        if (await _applicationRepository.CodeExistsAsync(data.Code, request.Id, cancellationToken))
        {
            return Result.Failure<ApplicationResponse>(AuthErrors.Application.CodeExists(data.Code));
        }

        Application? app = await _applicationRepository.GetByIdAsync(request.Id, cancellationToken);

        if (app is null)
        {
            return Result.Failure<ApplicationResponse>(AuthErrors.Application.NotFound(request.Id));
        }

        app.Update(data.Nom, data.Code);

        Application? resultEntity = await _applicationRepository.UpdateGetEntityAsync(app, cancellationToken);

        // A null from the save is reported as a SaveError for Update, naming the modified entity
        // and its id.
        if (resultEntity is null)
        {
            return Result.Failure<ApplicationResponse>(EntityErrors.SaveError(RepositoryOperations.Update, app, request.Id));
        }

        return Result.Success(_mapper.Map<ApplicationResponse>(resultEntity));
    }
}
