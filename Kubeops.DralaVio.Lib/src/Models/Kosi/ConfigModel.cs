/*
 * Maps a YAML config document: ConfigModel holds the top-level apiversion key and a spec section,
 * which SpecModel binds to six keys through YamlDotNet aliases.
 */
using YamlDotNet.Serialization;

namespace Kubeops.DralaVio.Lib.Models.Kosi;

public class ConfigModel
{
    [YamlMember(Alias = "apiversion")]
    public string ApiVersion { get; set; }

    [YamlMember(Alias = "spec")]
    public SpecModel Spec { get; set; }
}

public class SpecModel
{
    [YamlMember(Alias = "hub")]
    public string Hub { get; set; }
    [YamlMember(Alias = "plugins")]
    public string Plugins { get; set; }
    [YamlMember(Alias = "workspace")]
    public string Workspace { get; set; }
    [YamlMember(Alias = "logging")]
    public string Logging { get; set; }
    [YamlMember(Alias = "housekeeping")]
    public bool Housekeeping { get; set; }
    [YamlMember(Alias = "proxy")]
    public string Proxy { get; set; }
}
