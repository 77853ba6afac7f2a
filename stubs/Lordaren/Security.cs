// Stand-in for the maker's unpublished Lordaren.Core library (Lordaren.Core.Security): the system settings.
namespace Lordaren.Core.Security;

public sealed class SystemSettings
{
    /// <summary>The password every directory (AD) account receives.</summary>
    public string AdGenericPassword { get; set; } = string.Empty;
}
