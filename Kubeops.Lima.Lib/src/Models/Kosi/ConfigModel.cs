/*
 * Plain property bag for a configuration document: an API version string plus a spec with hub,
 * plugin, workspace, logging, housekeeping and proxy settings.
 */
namespace Kubeops.Lima.Lib.Models.Kosi;

public class ConfigModel
{
    public string apiversion { get; set; }
    public SpecModel spec { get; set; }
}

public class SpecModel
{
    public string hub { get; set; }
    public string plugins { get; set; }
    public string workspace { get; set; }
    public string logging { get; set; }
    public bool housekeeping { get; set; }
    public string proxy { get; set; }
}
