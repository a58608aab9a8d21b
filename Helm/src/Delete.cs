namespace Helm
{
    /// <summary>
    /// helm delete of the task's deployment, in the namespace read as in Upgrade; no chart needed.
    /// </summary>
    public class Delete : Upgrade
    {
        protected override string Verb => "delete";

        protected override bool NeedsChart => false;

        protected override string CommandString(string deploymentname, string kubernetesNamespace, string fullchartpath, string flagsParams, string valuesParams)
        {
            if (string.IsNullOrWhiteSpace(kubernetesNamespace))
            {
                return $"helm {Verb} {deploymentname}";
            }
            return $"helm {Verb} {deploymentname} --namespace {kubernetesNamespace}";
        }
    }
}
