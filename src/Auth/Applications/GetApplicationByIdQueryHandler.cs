/*
 * Reads one application by id and maps it to the response shape. When the repository returns null,
 * the handler answers with a NotFound failure carrying the requested id. Otherwise the mapped
 * response is returned and converted implicitly to a successful Result, so no separate success
 * call is needed.
 */
using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Entities;
using GallaTor.Domain.Primitives;
using GallaTor.Domain.Repositories;
using GallaTor.Mapping;
using Lordaren.Authentication.DTOs;
using Lordaren.Authentication.Entities;
using Lordaren.Authentication.Errors;
using Lordaren.Authentication.Repositories;

namespace Lordaren.InfraElevage.Auth.Applications;

internal class GetApplicationByIdQueryHandler : IAppQueryHandler<GetApplicationByIdQuery, Result<ApplicationResponse>>
{
    private readonly IApplicationRepository _applicationRepository;
    private readonly IMapper _mapper;

    public GetApplicationByIdQueryHandler(IApplicationRepository applicationRepository, IMapper mapper)
    {
        _applicationRepository = applicationRepository;
        _mapper = mapper;
    }

    public async Task<Result<ApplicationResponse>> Handle(GetApplicationByIdQuery request, CancellationToken cancellationToken)
    {
        Application? app = await _applicationRepository.GetByIdAsync(request.ApplicationId, cancellationToken);

        if (app is null)
        {
            return Result.Failure<ApplicationResponse>(AuthErrors.Application.NotFound(request.ApplicationId));
        }

        ApplicationResponse response = _mapper.Map<ApplicationResponse>(app);

        return response;
    }
}
