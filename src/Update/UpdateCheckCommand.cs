/*
 * Command that carries an update check request and the HTTP base URI.
 */
using GallaTor.Domain.Update.DTOs;

namespace Lordaren.InfraElevage.Update;

public sealed record UpdateCheckCommand(UpdateCheckRequest Data, string HttpBaseUri) : IAppCommand<Result<UpdateCheckResponse>>;
