/*
 * Models a host inventory in the nesting of an Ansible YAML inventory: a root all holds children,
 * and children holds one property per named host group. Each group is a two-level dictionary whose
 * inner values are per-host variables: login user and password plus system CPU and memory, all
 * kept as strings. A group that is absent from the document stays null, so code that reads a group
 * must check it before indexing.
 */
using System.Collections.Generic;
using KubeOps.Commons.Interface.Fio;

namespace Kubeops.Lima.Lib.Models.Lima.Storage;

public class InventoryModel
{
    public allModel? all { get; set; }
}

public class allModel 
{
    public ChildrenModel? children { get; set; }
}

public class ChildrenModel
{
    /// <summary>
    /// In Ansible's layout the outer key of a group would be hosts and the inner key a host name;
    /// these types do not enforce that shape.
    /// </summary>
    public Dictionary<string,Dictionary<string,HostsModel>>? kubernetesClusterMaster {get;set;}
    public Dictionary<string,Dictionary<string,HostsModel>>? cluster {get;set;}
    public Dictionary<string,Dictionary<string,HostsModel>>? kubernetesMasters {get;set;}
    public Dictionary<string,Dictionary<string,HostsModel>>? kubernetesWorkers {get;set;}
    public Dictionary<string,Dictionary<string,HostsModel>>? renewCertClusterMaster {get;set;}
    public Dictionary<string,Dictionary<string,HostsModel>>? renewCertMasters {get;set;}
    public Dictionary<string,Dictionary<string,HostsModel>>? updateClustermaster {get;set;}
    public Dictionary<string,Dictionary<string,HostsModel>>? updateMasters {get;set;}
    public Dictionary<string,Dictionary<string,HostsModel>>? updateWorkers {get;set;}
    public Dictionary<string,Dictionary<string,HostsModel>>? updateLoadBalancerClustermaster {get;set;}
    public Dictionary<string,Dictionary<string,HostsModel>>? updateLoadBalancerMasters {get;set;}
    public Dictionary<string,Dictionary<string,HostsModel>>? updateLoadBalancerWorkers {get;set;}
    public Dictionary<string,Dictionary<string,HostsModel>>? copyLBImage {get;set;}
    public Dictionary<string,Dictionary<string,HostsModel>>? updatestaticRegistry {get;set;}
    public Dictionary<string,Dictionary<string,HostsModel>>? upgradeClustermaster {get;set;}
    public Dictionary<string,Dictionary<string,HostsModel>>? upgradeMasters {get;set;}
    public Dictionary<string,Dictionary<string,HostsModel>>? upgradeWorkers {get;set;}
    public Dictionary<string,Dictionary<string,HostsModel>>? deleteNode {get;set;}
    public Dictionary<string,Dictionary<string,HostsModel>>? drainMaster {get;set;}
    public Dictionary<string,Dictionary<string,HostsModel>>? runtimeClustermaster {get;set;}
    public Dictionary<string,Dictionary<string,HostsModel>>? runtimeMasters {get;set;}
    public Dictionary<string,Dictionary<string,HostsModel>>? runtimeWorkers {get;set;}
    public Dictionary<string,Dictionary<string,HostsModel>>? auditLogClustermaster {get;set;}
    public Dictionary<string,Dictionary<string,HostsModel>>? disableLB {get;set;}
    public Dictionary<string,Dictionary<string,HostsModel>>? disableAuditLog {get;set;}

}

/// <summary>
/// Every variable is an optional string; ansible_user and ansible_password match Ansible's
/// connection variable names.
/// </summary>
public class HostsModel
{
    public string? ansible_password {get;set;}
    public string? ansible_systemCpu {get;set;}
    public string? ansible_systemMemory {get;set;}
    public string? ansible_user {get;set;}
}
