/*
 * Checks a configuration tree against one of two draft-04 JSON Schemas held as text and reports
 * every violation to a logger. VerifyYaml reads apiVersion from the tree and picks the zoned
 * schema for one exact value or the flat schema for anything else. It parses the chosen text with
 * Newtonsoft's JSchema, converts the tree's map into a JObject and validates it, writing each
 * violation to the "file" channel of the logger it was given. Apart from the two schema strings
 * the class holds no state, so one instance can check several configurations in turn.
 */
using System.Runtime.CompilerServices;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Schema;
using KubeOps.Commons.Interface.Fio;
using KubeOps.Commons.Interface.Logging;

namespace Kubeops.DralaVio.Lib.Verify;

/// <summary>
/// Holds both configuration schemas as draft-04 JSON Schema text and picks one per call from the
/// configuration's apiVersion.
/// </summary>
public class Verify
{
    /// <summary>
    /// Channel name handed to the logger for every validation error this class writes.
    /// </summary>
    private const string logChannel = "file";

    /// <summary>
    /// Validates the whole configuration against the schema chosen by apiVersion and returns true
    /// only when it produces no violations. Parse errors from the schema or the configuration are
    /// not caught here, so they reach the caller as exceptions rather than as a false result.
    /// </summary>
    public bool VerifyYaml(ITree userConfig, ILogging logManager)
    {
        // The starting value is never returned. Every path that reaches the return assigns this
        // from IsValid, and a parse exception leaves the method before the return.
        bool isValid = false;
        // Both branches of the if below replace this value, so the parse step always gets one of
        // the two schema fields.
        string schema = string.Empty;
        
        // The value is used only to choose a schema. For example, "kubeops/dralavio/alpha/v1"
        // selects the zoned schema, which also requires apiVersion to be a string. Any other value
        // selects the flat schema, which does not list apiVersion, so the key is accepted there as
        // an additional property whatever its content.
        string apiVersion = userConfig.GetElement("apiVersion");
        // The comparison is exact and case-sensitive. Any other value, including a missing or
        // differently cased apiVersion, falls through to the flat value schema.
        if (apiVersion == "kubeops/dralavio/alpha/v1")
        {
            // The zoned schema lists zones but does not put it in its top-level required list, so
            // a configuration without zones can still validate here. It also does not require
            // controlPlaneList or workerList.
            schema = dralavio_schema;
        }
        else
        {
            // The flat schema requires controlPlaneList and workerList, and their items are
            // written as one-entry arrays. So only the first element of each list is type-checked.
            // For example, ["m1", 5] passes because the second element is not checked against any
            // entry.
            schema = uservalues_schema;
        }
        // The schema text is parsed again on every call. Any edit to either schema string must
        // keep it valid JSON Schema, or this line throws before the configuration is looked at.
        JSchema parsedSchema = JSchema.Parse(schema);
        // IsValid fills this through its out parameter with one message per violation. The loop
        // below reads it only when validation has failed.
        IList<string> validationErrors;
        // The configuration map is turned into text and then parsed back into a JObject, so
        // validation sees the JSON form of the map. JObject.Parse throws if that text is not a
        // JSON object. The null-forgiving operator only silences the compiler warning and adds no
        // runtime check.
        isValid = JObject.Parse(userConfig.Map.ToString()!).IsValid(parsedSchema, out validationErrors);
        // Violations are logged only when validation fails. A valid configuration writes nothing
        // to the log.
        if (!isValid)
        {
            // IsValid collects every violation rather than stopping at the first, so one run can
            // log many lines. They are written in the order the validator reports them.
            for (int i = 0; i < validationErrors.Count; i++)
            {
                // Each message goes to the file channel as an error. The third argument is passed
                // as false for every message.
                logManager.Error(logChannel, validationErrors[i], false);
            }
        }

        // False tells the caller only that violations exist. The messages themselves go to the
        // logger's file channel and are not returned, so a caller that needs them has to read that
        // log.
        return isValid;
    }


    /// <summary>
    /// Flat value schema, used for every apiVersion other than the zoned one. Keys not listed under
    /// properties are accepted, because draft-04 allows additional properties by default. Only
    /// names in the top-level required list must be present. Where items is written as an array,
    /// draft-04 checks the array position by position. The first element is checked against the
    /// first entry, the second element against the second entry, and elements beyond the listed
    /// entries are not checked. For example, a rookValues.cluster.storage.nodes list of three
    /// entries has its first entry checked against the name/devices shape, its second against the
    /// name/deviceFilter/config shape, and its third not checked at all. Required lists inside
    /// nested objects apply only when that object is present. For instance, harborPersistence must
    /// carry all six volume claim sections only if harborValues is given, and the top-level list
    /// makes harborValues itself mandatory.
    /// </summary>
    private string uservalues_schema = @"
        {
          ""$schema"": ""http://json-schema.org/draft-04/schema#"",
          ""type"": ""object"",
          ""properties"": {
            ""kubeOpsUser"": {
              ""type"": ""string""
            },
            ""kubeOpsUserPassword"": {
              ""type"": ""string""
            },
            ""kubeOpsUserMail"": {
              ""type"": ""string""
            },
            ""imagePullRegistry"": {
              ""type"": ""string""
            },
            ""localRegistry"": {
              ""type"": ""boolean""
            },
            ""clusterName"": {
              ""type"": ""string""
            },
            ""clusterUser"": {
              ""type"": ""string""
            },
            ""kubernetesVersion"": {
              ""type"": ""string""
            },
            ""masterIP"": {
              ""type"": ""string""
            },
            ""firewall"": {
              ""type"": ""string""
            },
            ""pluginNetwork"": {
              ""type"": ""string""
            },
            ""containerRuntime"": {
              ""type"": ""string""
            },
            ""limaRoot"": {
              ""type"": ""string""
            },
            ""clusterOS"": {
              ""type"": ""string""
            },
            ""useInsecureRegistry"": {
              ""type"": ""boolean""
            },
            ""ignoreFirewallError"": {
              ""type"": ""boolean""
            },
            ""serviceSubnet"": {
              ""type"": ""string""
            },
            ""podSubnet"": {
              ""type"": ""string""
            },
            ""debug"": {
              ""type"": ""boolean""
            },
            ""logLevel"": {
              ""type"": ""string""
            },
            ""systemCpu"": {
              ""type"": ""string""
            },
            ""systemMemory"": {
              ""type"": ""string""
            },
            ""sudo"": {
              ""type"": ""boolean""
            },
            ""controlPlaneList"": {
              ""type"": ""array"",
              ""items"": [
                {
                  ""type"": ""string""
                },
              ]
            },
            ""workerList"": {
              ""type"": ""array"",
              ""items"": [
                {
                  ""type"": ""string""
                },
              ]
            },
            ""rook-ceph"": {
              ""type"": ""boolean""
            },
            ""harbor"": {
              ""type"": ""boolean""
            },
            ""opensearch"": {
              ""type"": ""boolean""
            },
            ""opensearch-dashboards"": {
              ""type"": ""boolean""
            },
            ""logstash"": {
              ""type"": ""boolean""
            },
            ""filebeat"": {
              ""type"": ""boolean""
            },
            ""prometheus"": {
              ""type"": ""boolean""
            },
            ""opa"": {
              ""type"": ""boolean""
            },
            ""headlamp"": {
              ""type"": ""boolean""
            },
            ""certman"": {
              ""type"": ""boolean""
            },
            ""ingress"": {
              ""type"": ""boolean""
            },
            ""nameSpace"": {
              ""type"": ""string""
            },
            ""storageClass"": {
              ""type"": ""string""
            },
            ""rookValues"": {
              ""type"": ""object"",
              ""properties"": {
                ""namespace"": {
                  ""type"": ""string""
                },
                ""nodePort"": {
                  ""type"": ""integer""
                },
                ""cluster"": {
                  ""type"": ""object"",
                  ""properties"": {
                    ""spec"": {
                      ""type"": ""object"",
                      ""properties"": {
                        ""dataDirHostPath"": {
                          ""type"": ""string""
                        }
                      },
                      ""required"": [
                        ""dataDirHostPath""
                      ]
                    },
                    ""removeOSDsIfOutAndSafeToRemove"": {
                      ""type"": ""boolean""
                    },
                    ""storage"": {
                      ""type"": ""object"",
                      ""properties"": {
                        ""useAllNodes"": {
                          ""type"": ""boolean""
                        },
                        ""useAllDevices"": {
                          ""type"": ""boolean""
                        },
                        ""deviceFilter"": {
                          ""type"": ""string""
                        },
                        ""config"": {
                          ""type"": ""object"",
                          ""properties"": {
                            ""metadataDevice"": {
                              ""type"": ""string""
                            }
                          },
                          ""required"": [
                            ""metadataDevice""
                          ]
                        },
                        ""nodes"": {
                          ""type"": ""array"",
                          ""items"": [
                            {
                              ""type"": ""object"",
                              ""properties"": {
                                ""name"": {
                                  ""type"": ""string""
                                },
                                ""devices"": {
                                  ""type"": ""array"",
                                  ""items"": [
                                    {
                                      ""type"": ""object"",
                                      ""properties"": {
                                        ""name"": {
                                          ""type"": ""string""
                                        }
                                      },
                                      ""required"": [
                                        ""name""
                                      ]
                                    }
                                  ]
                                }
                              },
                              ""required"": [
                                ""name"",
                                ""devices""
                              ]
                            },
                            {
                              ""type"": ""object"",
                              ""properties"": {
                                ""name"": {
                                  ""type"": ""string""
                                },
                                ""deviceFilter"": {
                                  ""type"": ""string""
                                },
                                ""config"": {
                                  ""type"": ""object"",
                                  ""properties"": {
                                    ""metadataDevice"": {
                                      ""type"": ""string""
                                    }
                                  },
                                  ""required"": [
                                    ""metadataDevice""
                                  ]
                                }
                              },
                              ""required"": [
                                ""name"",
                                ""deviceFilter"",
                                ""config""
                              ]
                            }
                          ]
                        }
                      }
                    },
                    ""resources"": {
                      ""type"": ""object"",
                      ""properties"": {
                        ""mgr"": {
                          ""type"": ""object"",
                          ""properties"": {
                            ""requests"": {
                              ""type"": ""object"",
                              ""properties"": {
                                ""cpu"": {
                                  ""type"": ""string""
                                },
                                ""memory"": {
                                  ""type"": ""string""
                                }
                              }
                            }
                          }
                        },
                        ""mon"": {
                          ""type"": ""object"",
                          ""properties"": {
                            ""requests"": {
                              ""type"": ""object"",
                              ""properties"": {
                                ""cpu"": {
                                  ""type"": ""string""
                                },
                                ""memory"": {
                                  ""type"": ""string""
                                }
                              }
                            }
                          }
                        },
                        ""osd"": {
                          ""type"": ""object"",
                          ""properties"": {
                            ""requests"": {
                              ""type"": ""object"",
                              ""properties"": {
                                ""cpu"": {
                                  ""type"": ""string""
                                },
                                ""memory"": {
                                  ""type"": ""string""
                                }
                              }
                            }
                          }
                        }
                      }
                    }
                  }
                },
                ""operator"": {
                  ""type"": ""object"",
                  ""properties"": {
                    ""data"": {
                      ""type"": ""object"",
                      ""properties"": {
                        ""rookLogLevel"": {
                          ""type"": ""string""
                        }
                      }
                    }
                  }
                },
                ""blockStorageClass"": {
                  ""type"": ""object"",
                  ""properties"": {
                    ""parameters"": {
                      ""type"": ""object"",
                      ""properties"": {
                        ""fstype"": {
                          ""type"": ""string""
                        }
                      }
                    }
                  }
                }
              },
              ""required"": [
                ""cluster""
              ]
            },
            ""postgrespass"": {
              ""type"": ""string""
            },
            ""postgres"": {
              ""type"": ""object"",
              ""properties"": {
                ""storageClassName"": {
                  ""type"": ""string""
                },
                ""volumeMode"": {
                  ""type"": ""string""
                },
                ""accessModes"": {
                  ""type"": ""array"",
                  ""items"": [
                    {
                      ""type"": ""string""
                    }
                  ]
                },
                ""resources"": {
                  ""type"": ""object"",
                  ""properties"": {
                    ""requests"": {
                      ""type"": ""object"",
                      ""properties"": {
                        ""storage"": {
                          ""type"": ""string""
                        }
                      },
                      ""required"": [
                        ""storage""
                      ]
                    }
                  },
                  ""required"": [
                    ""requests""
                  ]
                }
              },
              ""required"": [
                ""resources""
              ]
            },
            ""redispass"": {
              ""type"": ""string""
            },
            ""redis"": {
              ""type"": ""object"",
              ""properties"": {
                ""storageClassName"": {
                  ""type"": ""string""
                },
                ""volumeMode"": {
                  ""type"": ""string""
                },
                ""accessModes"": {
                  ""type"": ""array"",
                  ""items"": [
                    {
                      ""type"": ""string""
                    }
                  ]
                },
                ""resources"": {
                  ""type"": ""object"",
                  ""properties"": {
                    ""requests"": {
                      ""type"": ""object"",
                      ""properties"": {
                        ""storage"": {
                          ""type"": ""string""
                        }
                      },
                      ""required"": [
                        ""storage""
                      ]
                    }
                  },
                  ""required"": [
                    ""requests""
                  ]
                }
              },
              ""required"": [
                ""resources""
              ]
            },
            ""harborValues"": {
              ""type"": ""object"",
              ""properties"": {
                ""namespace"": {
                  ""type"": ""string""
                },
                ""harborpass"": {
                  ""type"": ""string""
                },
                ""externalURL"": {
                  ""type"": ""string""
                },
                ""nodePort"": {
                  ""type"": ""integer""
                },
                ""harborPersistence"": {
                  ""type"": ""object"",
                  ""properties"": {
                    ""persistentVolumeClaim"": {
                      ""type"": ""object"",
                      ""properties"": {
                        ""registry"": {
                          ""type"": ""object"",
                          ""properties"": {
                            ""size"": {
                              ""type"": ""string""
                            },
                            ""storageClass"": {
                              ""type"": ""string""
                            }
                          },
                          ""required"": [
                            ""size""
                          ]
                        },
                        ""chartmuseum"": {
                          ""type"": ""object"",
                          ""properties"": {
                            ""size"": {
                              ""type"": ""string""
                            },
                            ""storageClass"": {
                              ""type"": ""string""
                            }
                          },
                          ""required"": [
                            ""size""
                          ]
                        },
                        ""jobservice"": {
                          ""type"": ""object"",
                          ""properties"": {
                            ""jobLog"": {
                              ""type"": ""object"",
                              ""properties"": {
                                ""size"": {
                                  ""type"": ""string""
                                },
                                ""storageClass"": {
                                  ""type"": ""string""
                                }
                              },
                              ""required"": [
                                ""size""
                              ]
                            },
                            ""scanDataExports"": {
                              ""type"": ""object"",
                              ""properties"": {
                                ""size"": {
                                  ""type"": ""string""
                                },
                                ""storageClass"": {
                                  ""type"": ""string""
                                }
                              },
                              ""required"": [
                                ""size"",
                                ""storageClass""
                              ]
                            }
                          },
                          ""required"": [
                            ""jobLog"",
                            ""scanDataExports""
                          ]
                        },
                        ""database"": {
                          ""type"": ""object"",
                          ""properties"": {
                            ""size"": {
                              ""type"": ""string""
                            },
                            ""storageClass"": {
                              ""type"": ""string""
                            }
                          },
                          ""required"": [
                            ""size""
                          ]
                        },
                        ""redis"": {
                          ""type"": ""object"",
                          ""properties"": {
                            ""size"": {
                              ""type"": ""string""
                            },
                            ""storageClass"": {
                              ""type"": ""string""
                            }
                          },
                          ""required"": [
                            ""size""
                          ]
                        },
                        ""trivy"": {
                          ""type"": ""object"",
                          ""properties"": {
                            ""size"": {
                              ""type"": ""string""
                            },
                            ""storageClass"": {
                              ""type"": ""string""
                            }
                          },
                          ""required"": [
                            ""size""
                          ]
                        }
                      },
                      ""required"": [
                        ""registry"",
                        ""chartmuseum"",
                        ""jobservice"",
                        ""database"",
                        ""redis"",
                        ""trivy""
                      ]
                    }
                  },
                  ""required"": [
                    ""persistentVolumeClaim""
                  ]
                }
              },
              ""required"": [
                ""harborpass"",
                ""externalURL"",
                ""nodePort"",
                ""harborPersistence""
              ]
            },
            ""filebeatValues"": {
              ""type"": ""object"",
              ""properties"": {
                ""namespace"": {
                  ""type"": ""string""
                }
              }
            },
            ""logstashValues"": {
              ""type"": ""object"",
              ""properties"": {
                ""namespace"": {
                  ""type"": ""string""
                },
                ""volumeClaimTemplate"": {
                  ""type"": ""object"",
                  ""properties"": {
                    ""resources"": {
                      ""type"": ""object"",
                      ""properties"": {
                        ""requests"": {
                          ""type"": ""object"",
                          ""properties"": {
                            ""storage"": {
                              ""type"": ""string""
                            }
                          },
                          ""required"": [
                            ""storage""
                          ]
                        }
                      },
                      ""required"": [
                        ""requests""
                      ]
                    },
                    ""accessModes"": {
                      ""type"": ""array"",
                      ""items"": [
                        {
                          ""type"": ""string""
                        }
                      ]
                    },
                    ""storageClassName"": {
                      ""type"": ""string""
                    }
                  },
                  ""required"": [
                    ""resources""
                  ]
                }
              },
              ""required"": [
                ""volumeClaimTemplate""
              ]
            },
            ""openSearchDashboardValues"": {
              ""type"": ""object"",
              ""properties"": {
                ""namespace"": {
                  ""type"": ""string""
                },
                ""nodePort"": {
                  ""type"": ""integer""
                }
              },
              ""required"": [
                ""nodePort""
              ]
            },
            ""openSearchValues"": {
              ""type"": ""object"",
              ""properties"": {
                ""namespace"": {
                  ""type"": ""string""
                },
                ""opensearchJavaOpts"": {
                  ""type"": ""string""
                },
                ""resources"": {
                  ""type"": ""object"",
                  ""properties"": {
                    ""requests"": {
                      ""type"": ""object"",
                      ""properties"": {
                        ""cpu"": {
                          ""type"": ""string""
                        },
                        ""memory"": {
                          ""type"": ""string""
                        }
                      }
                    },
                    ""limits"": {
                      ""type"": ""object"",
                      ""properties"": {
                        ""cpu"": {
                          ""type"": ""string""
                        },
                        ""memory"": {
                          ""type"": ""string""
                        }
                      }
                    }
                  }
                },
                ""persistence"": {
                  ""type"": ""object"",
                  ""properties"": {
                    ""size"": {
                      ""type"": ""string""
                    },
                    ""enableInitChown"": {
                      ""type"": ""string""
                    },
                    ""enabled"": {
                      ""type"": ""string""
                    },
                    ""labels"": {
                      ""type"": ""object"",
                      ""properties"": {
                        ""enabled"": {
                          ""type"": ""string""
                        }
                      }
                    },
                    ""storageClass"": {
                      ""type"": ""string""
                    },
                    ""accessModes"": {
                      ""type"": ""array"",
                      ""items"": [
                        {
                          ""type"": ""string""
                        }
                      ]
                    }
                  },
                  ""required"": [
                    ""size""
                  ]
                },
                ""securityConfig"": {
                  ""type"": ""object"",
                  ""properties"": {
                    ""enabled"": {
                      ""type"": ""boolean""
                    }
                  }
                },
                ""replicas"": {
                  ""type"": ""string""
                }
              },
              ""required"": [
                ""persistence""
              ]
            },
            ""prometheusValues"": {
              ""type"": ""object"",
              ""properties"": {
                ""namespace"": {
                  ""type"": ""string""
                },
                ""privateRegistry"": {
                  ""type"": ""boolean""
                },
                ""grafanaUsername"": {
                  ""type"": ""string""
                },
                ""grafanaPassword"": {
                  ""type"": ""string""
                },
                ""grafanaResources"": {
                  ""type"": ""object"",
                  ""properties"": {
                    ""storageClass"": {
                      ""type"": ""string""
                    },
                    ""storage"": {
                      ""type"": ""string""
                    },
                    ""nodePort"": {
                      ""type"": ""integer""
                    }
                  }
                },
                ""prometheusResources"": {
                  ""type"": ""object"",
                  ""properties"": {
                    ""storageClass"": {
                      ""type"": ""string""
                    },
                    ""storage"": {
                      ""type"": ""string""
                    },
                    ""retention"": {
                      ""type"": ""string""
                    },
                    ""retentionSize"": {
                      ""type"": ""string""
                    },
                    ""nodePort"": {
                      ""type"": ""integer""
                    }
                  },
                  ""required"": [
                    ""nodePort""
                  ]
                }
              },
              ""required"": [
                ""prometheusResources""
              ]
            },
            ""opaValues"": {
              ""type"": ""object"",
              ""properties"": {
                ""namespace"": {
                  ""type"": ""string""
                }
              }
            },
            ""headlampValues"": {
              ""type"": ""object"",
              ""properties"": {
                ""service"": {
                  ""type"": ""object"",
                  ""properties"": {
                    ""nodePort"": {
                      ""type"": ""integer""
                    }
                  },
                  ""required"": [
                    ""nodePort""
                  ]
                }
              },
              ""required"": [
                ""service""
              ]
            },
            ""certmanValues"": {
              ""type"": ""object"",
              ""properties"": {
                ""namespace"": {
                  ""type"": ""string""
                },
                ""replicaCount"": {
                  ""type"": ""integer""
                },
                ""logLevel"": {
                  ""type"": ""integer""
                }
              }
            },
            ""ingressValues"": {
              ""type"": ""object"",
              ""properties"": {
                ""namespace"": {
                  ""type"": ""string""
                }
              }
            }
          },
          ""required"": [
            ""kubeOpsUser"",
            ""kubeOpsUserPassword"",
            ""kubeOpsUserMail"",
            ""imagePullRegistry"",
            ""localRegistry"",
            ""clusterName"",
            ""clusterUser"",
            ""kubernetesVersion"",
            ""masterIP"",
            ""firewall"",
            ""pluginNetwork"",
            ""containerRuntime"",
            ""controlPlaneList"",
            ""workerList"",
            ""rook-ceph"",
            ""harbor"",
            ""opensearch"",
            ""opensearch-dashboards"",
            ""logstash"",
            ""filebeat"",
            ""prometheus"",
            ""opa"",
            ""headlamp"",
            ""certman"",
            ""ingress"",
            ""rookValues"",
            ""postgrespass"",
            ""postgres"",
            ""redispass"",
            ""redis"",
            ""harborValues"",
            ""logstashValues"",
            ""prometheusValues"",
            ""headlampValues""
          ]
        }
        ";

    /// <summary>
    /// Zoned node layout schema, chosen only for the exact zoned apiVersion string. Unlike the flat
    /// schema, apiVersion is itself required here. The zones array uses positional items. The first
    /// zone is checked against the first object schema, the second zone against the second, and any
    /// later zones are accepted unchecked. The same applies inside each zone's master and worker
    /// lists: only the positions with a listed entry are validated. Within the first zone, the
    /// second master entry also requires user and password, while other node entries require only
    /// name, address, kubeversion and status. The service sections below match the flat schema, so
    /// a change to a service's rules has to be made in both strings to keep the two layouts in
    /// step.
    /// </summary>
    private string dralavio_schema = @"
        {
          ""$schema"": ""http://json-schema.org/draft-04/schema#"",
          ""type"": ""object"",
          ""properties"": {
            ""apiVersion"": {
              ""type"": ""string""
            },
            ""kubeOpsUser"": {
              ""type"": ""string""
            },
            ""kubeOpsUserPassword"": {
              ""type"": ""string""
            },
            ""kubeOpsUserMail"": {
              ""type"": ""string""
            },
            ""imagePullRegistry"": {
              ""type"": ""string""
            },
            ""localRegistry"": {
              ""type"": ""boolean""
            },
            ""clusterName"": {
              ""type"": ""string""
            },
            ""clusterUser"": {
              ""type"": ""string""
            },
            ""kubernetesVersion"": {
              ""type"": ""string""
            },
            ""masterIP"": {
              ""type"": ""string""
            },
            ""firewall"": {
              ""type"": ""string""
            },
            ""pluginNetwork"": {
              ""type"": ""string""
            },
            ""containerRuntime"": {
              ""type"": ""string""
            },
            ""limaRoot"": {
              ""type"": ""string""
            },
            ""clusterOS"": {
              ""type"": ""string""
            },
            ""useInsecureRegistry"": {
              ""type"": ""boolean""
            },
            ""ignoreFirewallError"": {
              ""type"": ""boolean""
            },
            ""serviceSubnet"": {
              ""type"": ""string""
            },
            ""podSubnet"": {
              ""type"": ""string""
            },
            ""debug"": {
              ""type"": ""boolean""
            },
            ""logLevel"": {
              ""type"": ""string""
            },
            ""systemCpu"": {
              ""type"": ""string""
            },
            ""systemMemory"": {
              ""type"": ""string""
            },
            ""sudo"": {
              ""type"": ""boolean""
            },
            ""zones"": {
              ""type"": ""array"",
              ""items"": [
                {
                  ""type"": ""object"",
                  ""properties"": {
                    ""name"": {
                      ""type"": ""string""
                    },
                    ""nodes"": {
                      ""type"": ""object"",
                      ""properties"": {
                        ""master"": {
                          ""type"": ""array"",
                          ""items"": [
                            {
                              ""type"": ""object"",
                              ""properties"": {
                                ""name"": {
                                  ""type"": ""string""
                                },
                                ""ipAdress"": {
                                  ""type"": ""string""
                                },
                                ""user"": {
                                  ""type"": ""string""
                                },
                                ""password"": {
                                  ""type"": ""string""
                                },
                                ""kubeversion"": {
                                  ""type"": ""string""
                                },
                                ""status"": {
                                  ""type"": ""string""
                                }
                              },
                              ""required"": [
                                ""name"",
                                ""ipAdress"",
                                ""kubeversion"",
                                ""status""
                              ]
                            },
                            {
                              ""type"": ""object"",
                              ""properties"": {
                                ""name"": {
                                  ""type"": ""string""
                                },
                                ""ipAdress"": {
                                  ""type"": ""string""
                                },
                                ""user"": {
                                  ""type"": ""string""
                                },
                                ""password"": {
                                  ""type"": ""string""
                                },
                                ""kubeversion"": {
                                  ""type"": ""string""
                                },
                                ""status"": {
                                  ""type"": ""string""
                                }
                              },
                              ""required"": [
                                ""name"",
                                ""ipAdress"",
                                ""user"",
                                ""password"",
                                ""kubeversion"",
                                ""status""
                              ]
                            }
                          ]
                        },
                        ""worker"": {
                          ""type"": ""array"",
                          ""items"": [
                            {
                              ""type"": ""object"",
                              ""properties"": {
                                ""name"": {
                                  ""type"": ""string""
                                },
                                ""ipAdress"": {
                                  ""type"": ""string""
                                },
                                ""user"": {
                                  ""type"": ""string""
                                },
                                ""password"": {
                                  ""type"": ""string""
                                },
                                ""kubeversion"": {
                                  ""type"": ""string""
                                },
                                ""status"": {
                                  ""type"": ""string""
                                }
                              },
                              ""required"": [
                                ""name"",
                                ""ipAdress"",
                                ""kubeversion"",
                                ""status""
                              ]
                            },
                            {
                              ""type"": ""object"",
                              ""properties"": {
                                ""name"": {
                                  ""type"": ""string""
                                },
                                ""ipAdress"": {
                                  ""type"": ""string""
                                },
                                ""user"": {
                                  ""type"": ""string""
                                },
                                ""password"": {
                                  ""type"": ""string""
                                },
                                ""kubeversion"": {
                                  ""type"": ""string""
                                },
                                ""status"": {
                                  ""type"": ""string""
                                }
                              },
                              ""required"": [
                                ""name"",
                                ""ipAdress"",
                                ""kubeversion"",
                                ""status""
                              ]
                            }
                          ]
                        }
                      },
                      ""required"": [
                        ""master"",
                        ""worker""
                      ]
                    }
                  },
                  ""required"": [
                    ""name"",
                    ""nodes""
                  ]
                },
                {
                  ""type"": ""object"",
                  ""properties"": {
                    ""name"": {
                      ""type"": ""string""
                    },
                    ""nodes"": {
                      ""type"": ""object"",
                      ""properties"": {
                        ""master"": {
                          ""type"": ""array"",
                          ""items"": [
                            {
                              ""type"": ""object"",
                              ""properties"": {
                                ""name"": {
                                  ""type"": ""string""
                                },
                                ""ipAdress"": {
                                  ""type"": ""string""
                                },
                                ""user"": {
                                  ""type"": ""string""
                                },
                                ""password"": {
                                  ""type"": ""string""
                                },
                                ""kubeversion"": {
                                  ""type"": ""string""
                                },
                                ""status"": {
                                  ""type"": ""string""
                                }
                              },
                              ""required"": [
                                ""name"",
                                ""ipAdress"",
                                ""kubeversion"",
                                ""status""
                              ]
                            }
                          ]
                        },
                        ""worker"": {
                          ""type"": ""array"",
                          ""items"": [
                            {
                              ""type"": ""object"",
                              ""properties"": {
                                ""name"": {
                                  ""type"": ""string""
                                },
                                ""ipAdress"": {
                                  ""type"": ""string""
                                },
                                ""user"": {
                                  ""type"": ""string""
                                },
                                ""password"": {
                                  ""type"": ""string""
                                },
                                ""kubeversion"": {
                                  ""type"": ""string""
                                },
                                ""status"": {
                                  ""type"": ""string""
                                }
                              },
                              ""required"": [
                                ""name"",
                                ""ipAdress"",
                                ""kubeversion"",
                                ""status""
                              ]
                            }
                          ]
                        }
                      },
                      ""required"": [
                        ""master"",
                        ""worker""
                      ]
                    }
                  },
                  ""required"": [
                    ""name"",
                    ""nodes""
                  ]
                }
              ]
            },
            ""rook-ceph"": {
              ""type"": ""boolean""
            },
            ""harbor"": {
              ""type"": ""boolean""
            },
            ""opensearch"": {
              ""type"": ""boolean""
            },
            ""opensearch-dashboards"": {
              ""type"": ""boolean""
            },
            ""logstash"": {
              ""type"": ""boolean""
            },
            ""filebeat"": {
              ""type"": ""boolean""
            },
            ""prometheus"": {
              ""type"": ""boolean""
            },
            ""opa"": {
              ""type"": ""boolean""
            },
            ""headlamp"": {
              ""type"": ""boolean""
            },
            ""certman"": {
              ""type"": ""boolean""
            },
            ""ingress"": {
              ""type"": ""boolean""
            },
            ""nameSpace"": {
              ""type"": ""string""
            },
            ""storageClass"": {
              ""type"": ""string""
            },
            ""rookValues"": {
              ""type"": ""object"",
              ""properties"": {
                ""namespace"": {
                  ""type"": ""string""
                },
                ""nodePort"": {
                  ""type"": ""integer""
                },
                ""cluster"": {
                  ""type"": ""object"",
                  ""properties"": {
                    ""spec"": {
                      ""type"": ""object"",
                      ""properties"": {
                        ""dataDirHostPath"": {
                          ""type"": ""string""
                        }
                      },
                      ""required"": [
                        ""dataDirHostPath""
                      ]
                    },
                    ""removeOSDsIfOutAndSafeToRemove"": {
                      ""type"": ""boolean""
                    },
                    ""storage"": {
                      ""type"": ""object"",
                      ""properties"": {
                        ""useAllNodes"": {
                          ""type"": ""boolean""
                        },
                        ""useAllDevices"": {
                          ""type"": ""boolean""
                        },
                        ""deviceFilter"": {
                          ""type"": ""string""
                        },
                        ""config"": {
                          ""type"": ""object"",
                          ""properties"": {
                            ""metadataDevice"": {
                              ""type"": ""string""
                            }
                          },
                          ""required"": [
                            ""metadataDevice""
                          ]
                        },
                        ""nodes"": {
                          ""type"": ""array"",
                          ""items"": [
                            {
                              ""type"": ""object"",
                              ""properties"": {
                                ""name"": {
                                  ""type"": ""string""
                                },
                                ""devices"": {
                                  ""type"": ""array"",
                                  ""items"": [
                                    {
                                      ""type"": ""object"",
                                      ""properties"": {
                                        ""name"": {
                                          ""type"": ""string""
                                        }
                                      },
                                      ""required"": [
                                        ""name""
                                      ]
                                    }
                                  ]
                                }
                              },
                              ""required"": [
                                ""name"",
                                ""devices""
                              ]
                            },
                            {
                              ""type"": ""object"",
                              ""properties"": {
                                ""name"": {
                                  ""type"": ""string""
                                },
                                ""deviceFilter"": {
                                  ""type"": ""string""
                                },
                                ""config"": {
                                  ""type"": ""object"",
                                  ""properties"": {
                                    ""metadataDevice"": {
                                      ""type"": ""string""
                                    }
                                  },
                                  ""required"": [
                                    ""metadataDevice""
                                  ]
                                }
                              },
                              ""required"": [
                                ""name"",
                                ""deviceFilter"",
                                ""config""
                              ]
                            }
                          ]
                        }
                      }
                    },
                    ""resources"": {
                      ""type"": ""object"",
                      ""properties"": {
                        ""mgr"": {
                          ""type"": ""object"",
                          ""properties"": {
                            ""requests"": {
                              ""type"": ""object"",
                              ""properties"": {
                                ""cpu"": {
                                  ""type"": ""string""
                                },
                                ""memory"": {
                                  ""type"": ""string""
                                }
                              }
                            }
                          }
                        },
                        ""mon"": {
                          ""type"": ""object"",
                          ""properties"": {
                            ""requests"": {
                              ""type"": ""object"",
                              ""properties"": {
                                ""cpu"": {
                                  ""type"": ""string""
                                },
                                ""memory"": {
                                  ""type"": ""string""
                                }
                              }
                            }
                          }
                        },
                        ""osd"": {
                          ""type"": ""object"",
                          ""properties"": {
                            ""requests"": {
                              ""type"": ""object"",
                              ""properties"": {
                                ""cpu"": {
                                  ""type"": ""string""
                                },
                                ""memory"": {
                                  ""type"": ""string""
                                }
                              }
                            }
                          }
                        }
                      }
                    }
                  }
                },
                ""operator"": {
                  ""type"": ""object"",
                  ""properties"": {
                    ""data"": {
                      ""type"": ""object"",
                      ""properties"": {
                        ""rookLogLevel"": {
                          ""type"": ""string""
                        }
                      }
                    }
                  }
                },
                ""blockStorageClass"": {
                  ""type"": ""object"",
                  ""properties"": {
                    ""parameters"": {
                      ""type"": ""object"",
                      ""properties"": {
                        ""fstype"": {
                          ""type"": ""string""
                        }
                      }
                    }
                  }
                }
              },
              ""required"": [
                ""cluster""
              ]
            },
            ""postgrespass"": {
              ""type"": ""string""
            },
            ""postgres"": {
              ""type"": ""object"",
              ""properties"": {
                ""storageClassName"": {
                  ""type"": ""string""
                },
                ""volumeMode"": {
                  ""type"": ""string""
                },
                ""accessModes"": {
                  ""type"": ""array"",
                  ""items"": [
                    {
                      ""type"": ""string""
                    }
                  ]
                },
                ""resources"": {
                  ""type"": ""object"",
                  ""properties"": {
                    ""requests"": {
                      ""type"": ""object"",
                      ""properties"": {
                        ""storage"": {
                          ""type"": ""string""
                        }
                      },
                      ""required"": [
                        ""storage""
                      ]
                    }
                  },
                  ""required"": [
                    ""requests""
                  ]
                }
              },
              ""required"": [
                ""resources""
              ]
            },
            ""redispass"": {
              ""type"": ""string""
            },
            ""redis"": {
              ""type"": ""object"",
              ""properties"": {
                ""storageClassName"": {
                  ""type"": ""string""
                },
                ""volumeMode"": {
                  ""type"": ""string""
                },
                ""accessModes"": {
                  ""type"": ""array"",
                  ""items"": [
                    {
                      ""type"": ""string""
                    }
                  ]
                },
                ""resources"": {
                  ""type"": ""object"",
                  ""properties"": {
                    ""requests"": {
                      ""type"": ""object"",
                      ""properties"": {
                        ""storage"": {
                          ""type"": ""string""
                        }
                      },
                      ""required"": [
                        ""storage""
                      ]
                    }
                  },
                  ""required"": [
                    ""requests""
                  ]
                }
              },
              ""required"": [
                ""resources""
              ]
            },
            ""harborValues"": {
              ""type"": ""object"",
              ""properties"": {
                ""namespace"": {
                  ""type"": ""string""
                },
                ""harborpass"": {
                  ""type"": ""string""
                },
                ""externalURL"": {
                  ""type"": ""string""
                },
                ""nodePort"": {
                  ""type"": ""integer""
                },
                ""harborPersistence"": {
                  ""type"": ""object"",
                  ""properties"": {
                    ""persistentVolumeClaim"": {
                      ""type"": ""object"",
                      ""properties"": {
                        ""registry"": {
                          ""type"": ""object"",
                          ""properties"": {
                            ""size"": {
                              ""type"": ""string""
                            },
                            ""storageClass"": {
                              ""type"": ""string""
                            }
                          },
                          ""required"": [
                            ""size""
                          ]
                        },
                        ""chartmuseum"": {
                          ""type"": ""object"",
                          ""properties"": {
                            ""size"": {
                              ""type"": ""string""
                            },
                            ""storageClass"": {
                              ""type"": ""string""
                            }
                          },
                          ""required"": [
                            ""size""
                          ]
                        },
                        ""jobservice"": {
                          ""type"": ""object"",
                          ""properties"": {
                            ""jobLog"": {
                              ""type"": ""object"",
                              ""properties"": {
                                ""size"": {
                                  ""type"": ""string""
                                },
                                ""storageClass"": {
                                  ""type"": ""string""
                                }
                              },
                              ""required"": [
                                ""size""
                              ]
                            },
                            ""scanDataExports"": {
                              ""type"": ""object"",
                              ""properties"": {
                                ""size"": {
                                  ""type"": ""string""
                                },
                                ""storageClass"": {
                                  ""type"": ""string""
                                }
                              },
                              ""required"": [
                                ""size"",
                                ""storageClass""
                              ]
                            }
                          },
                          ""required"": [
                            ""jobLog"",
                            ""scanDataExports""
                          ]
                        },
                        ""database"": {
                          ""type"": ""object"",
                          ""properties"": {
                            ""size"": {
                              ""type"": ""string""
                            },
                            ""storageClass"": {
                              ""type"": ""string""
                            }
                          },
                          ""required"": [
                            ""size""
                          ]
                        },
                        ""redis"": {
                          ""type"": ""object"",
                          ""properties"": {
                            ""size"": {
                              ""type"": ""string""
                            },
                            ""storageClass"": {
                              ""type"": ""string""
                            }
                          },
                          ""required"": [
                            ""size""
                          ]
                        },
                        ""trivy"": {
                          ""type"": ""object"",
                          ""properties"": {
                            ""size"": {
                              ""type"": ""string""
                            },
                            ""storageClass"": {
                              ""type"": ""string""
                            }
                          },
                          ""required"": [
                            ""size""
                          ]
                        }
                      },
                      ""required"": [
                        ""registry"",
                        ""chartmuseum"",
                        ""jobservice"",
                        ""database"",
                        ""redis"",
                        ""trivy""
                      ]
                    }
                  },
                  ""required"": [
                    ""persistentVolumeClaim""
                  ]
                }
              },
              ""required"": [
                ""harborpass"",
                ""externalURL"",
                ""nodePort"",
                ""harborPersistence""
              ]
            },
            ""filebeatValues"": {
              ""type"": ""object"",
              ""properties"": {
                ""namespace"": {
                  ""type"": ""string""
                }
              }
            },
            ""logstashValues"": {
              ""type"": ""object"",
              ""properties"": {
                ""namespace"": {
                  ""type"": ""string""
                },
                ""volumeClaimTemplate"": {
                  ""type"": ""object"",
                  ""properties"": {
                    ""resources"": {
                      ""type"": ""object"",
                      ""properties"": {
                        ""requests"": {
                          ""type"": ""object"",
                          ""properties"": {
                            ""storage"": {
                              ""type"": ""string""
                            }
                          },
                          ""required"": [
                            ""storage""
                          ]
                        }
                      },
                      ""required"": [
                        ""requests""
                      ]
                    },
                    ""accessModes"": {
                      ""type"": ""array"",
                      ""items"": [
                        {
                          ""type"": ""string""
                        }
                      ]
                    },
                    ""storageClassName"": {
                      ""type"": ""string""
                    }
                  },
                  ""required"": [
                    ""resources""
                  ]
                }
              },
              ""required"": [
                ""volumeClaimTemplate""
              ]
            },
            ""openSearchDashboardValues"": {
              ""type"": ""object"",
              ""properties"": {
                ""namespace"": {
                  ""type"": ""string""
                },
                ""nodePort"": {
                  ""type"": ""integer""
                }
              },
              ""required"": [
                ""nodePort""
              ]
            },
            ""openSearchValues"": {
              ""type"": ""object"",
              ""properties"": {
                ""namespace"": {
                  ""type"": ""string""
                },
                ""opensearchJavaOpts"": {
                  ""type"": ""string""
                },
                ""resources"": {
                  ""type"": ""object"",
                  ""properties"": {
                    ""requests"": {
                      ""type"": ""object"",
                      ""properties"": {
                        ""cpu"": {
                          ""type"": ""string""
                        },
                        ""memory"": {
                          ""type"": ""string""
                        }
                      }
                    },
                    ""limits"": {
                      ""type"": ""object"",
                      ""properties"": {
                        ""cpu"": {
                          ""type"": ""string""
                        },
                        ""memory"": {
                          ""type"": ""string""
                        }
                      }
                    }
                  }
                },
                ""persistence"": {
                  ""type"": ""object"",
                  ""properties"": {
                    ""size"": {
                      ""type"": ""string""
                    },
                    ""enableInitChown"": {
                      ""type"": ""string""
                    },
                    ""enabled"": {
                      ""type"": ""string""
                    },
                    ""labels"": {
                      ""type"": ""object"",
                      ""properties"": {
                        ""enabled"": {
                          ""type"": ""string""
                        }
                      }
                    },
                    ""storageClass"": {
                      ""type"": ""string""
                    },
                    ""accessModes"": {
                      ""type"": ""array"",
                      ""items"": [
                        {
                          ""type"": ""string""
                        }
                      ]
                    }
                  },
                  ""required"": [
                    ""size""
                  ]
                },
                ""securityConfig"": {
                  ""type"": ""object"",
                  ""properties"": {
                    ""enabled"": {
                      ""type"": ""boolean""
                    }
                  }
                },
                ""replicas"": {
                  ""type"": ""string""
                }
              },
              ""required"": [
                ""persistence""
              ]
            },
            ""prometheusValues"": {
              ""type"": ""object"",
              ""properties"": {
                ""namespace"": {
                  ""type"": ""string""
                },
                ""privateRegistry"": {
                  ""type"": ""boolean""
                },
                ""grafanaUsername"": {
                  ""type"": ""string""
                },
                ""grafanaPassword"": {
                  ""type"": ""string""
                },
                ""grafanaResources"": {
                  ""type"": ""object"",
                  ""properties"": {
                    ""storageClass"": {
                      ""type"": ""string""
                    },
                    ""storage"": {
                      ""type"": ""string""
                    },
                    ""nodePort"": {
                      ""type"": ""integer""
                    }
                  }
                },
                ""prometheusResources"": {
                  ""type"": ""object"",
                  ""properties"": {
                    ""storageClass"": {
                      ""type"": ""string""
                    },
                    ""storage"": {
                      ""type"": ""string""
                    },
                    ""retention"": {
                      ""type"": ""string""
                    },
                    ""retentionSize"": {
                      ""type"": ""string""
                    },
                    ""nodePort"": {
                      ""type"": ""integer""
                    }
                  },
                  ""required"": [
                    ""nodePort""
                  ]
                }
              },
              ""required"": [
                ""prometheusResources""
              ]
            },
            ""opaValues"": {
              ""type"": ""object"",
              ""properties"": {
                ""namespace"": {
                  ""type"": ""string""
                }
              }
            },
            ""headlampValues"": {
              ""type"": ""object"",
              ""properties"": {
                ""service"": {
                  ""type"": ""object"",
                  ""properties"": {
                    ""nodePort"": {
                      ""type"": ""integer""
                    }
                  },
                  ""required"": [
                    ""nodePort""
                  ]
                }
              },
              ""required"": [
                ""service""
              ]
            },
            ""certmanValues"": {
              ""type"": ""object"",
              ""properties"": {
                ""namespace"": {
                  ""type"": ""string""
                },
                ""replicaCount"": {
                  ""type"": ""integer""
                },
                ""logLevel"": {
                  ""type"": ""integer""
                }
              }
            },
            ""ingressValues"": {
              ""type"": ""object"",
              ""properties"": {
                ""namespace"": {
                  ""type"": ""string""
                }
              }
            }
          },
          ""required"": [
            ""apiVersion"",
            ""kubeOpsUser"",
            ""kubeOpsUserPassword"",
            ""kubeOpsUserMail"",
            ""imagePullRegistry"",
            ""localRegistry"",
            ""clusterName"",
            ""clusterUser"",
            ""kubernetesVersion"",
            ""masterIP"",
            ""firewall"",
            ""pluginNetwork"",
            ""containerRuntime"",
            ""rook-ceph"",
            ""harbor"",
            ""opensearch"",
            ""opensearch-dashboards"",
            ""logstash"",
            ""filebeat"",
            ""prometheus"",
            ""opa"",
            ""headlamp"",
            ""certman"",
            ""ingress"",
            ""rookValues"",
            ""postgrespass"",
            ""postgres"",
            ""redispass"",
            ""redis"",
            ""harborValues"",
            ""logstashValues"",
            ""prometheusValues"",
            ""headlampValues""
          ]
        }
		";
}
