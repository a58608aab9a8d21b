namespace Helm
{
    /// <summary>
    /// helm install of the task's chart, with its namespace, flags and values as in Upgrade.
    /// </summary>
    public class Install : Upgrade
    {
        protected override string Verb => "install";
    }
}
