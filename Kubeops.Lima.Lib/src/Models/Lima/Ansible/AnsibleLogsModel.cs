/*
 * Internal record of one Ansible task result for a host. It holds the task and role names, the
 * output both as text and as lines, status flags and error details.
 */
using System.Collections.Generic;

namespace Kubeops.Lima.Lib.Models.Lima.Ansible;

internal class AnsibleLogsModel
{
    public string host { get; set; }
    public string name { get; set; }
    public string roleName { get; set; }
    public string timestamp { get; set; }
    public string stdout { get; set; }
    public List<string> stdoutLines { get; set; }
    public string stderr { get; set; }
    public List<string> stderrLines { get; set; }
    public bool failed { get; set; }
    public bool changed { get; set; }
    public bool skipped { get; set; }
    public string skipReason { get; set; }
    public string cmd { get; set; }
    public string state { get; set; }
    public string errorCode { get; set; }
}
