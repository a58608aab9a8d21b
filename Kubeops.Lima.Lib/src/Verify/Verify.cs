/*
 * Checks a user configuration tree against one of two embedded JSON schemas, and tests whether two
 * IPv4 ranges in "a.b.c.d/n" form share an address. VerifyYaml reads apiVersion, maps it to a
 * schema name, registers both schema fields with a fresh Validator wrapped in a File, and then
 * asks that Validator to validate against the chosen name. Each fault it reports is written to the
 * given logger on the lima channel. IsOverlap packs each address into a 32-bit number, derives the
 * lowest and highest address from the prefix length, and compares the two intervals. The two
 * methods share no state beyond the schema fields that VerifyYaml reads.
 */
using System;
using KubeOps.Commons.Fio;
using KubeOps.Commons.Interface.Logging;
using System.IO;
using Json.Schema;
using KubeOps.Commons.Interface.Fio;

namespace Kubeops.Lima.Lib.Verify
{
    /// <summary>
    /// The two schema fields are parsed from text when each instance is constructed, so a parse
    /// error in them surfaces when the object is created rather than inside VerifyYaml.
    /// </summary>
    public class Verify
    {
		/// <summary>
		/// Used for every logManager.Error call in VerifyYaml; IsOverlap does not use it and writes
		/// its exceptions to the console.
		/// </summary>
		private const string logChannel = "lima";

        /// <summary>
        /// Picks the schema from the apiVersion field, then returns the validity of the last result
        /// the validator reports; an unknown apiVersion is logged and thrown rather than returned
        /// as false.
        /// </summary>
        public bool VerifyYaml(ITree userConfig,ILogging logManager)
        {
            // Only an entry whose value is true can turn this into true.
            bool isValid = false;
            // The empty name is never passed on, because every case that doesn't assign a schema
            // name throws first.
            string userSchema = string.Empty;

            // The switch compares exact strings, so a value with a different case or extra
            // whitespace falls to the default branch and throws.
            string userApiVersion = userConfig.GetElement("apiVersion");
        
            // Each kind has exactly one accepted version, so for example
            // "lima/clusterconfig/v1alpha1" or "lima/nodeconfig/v1alpha2" reaches the default
            // branch.
            switch (userApiVersion)
            {
                case "lima/nodeconfig/v1alpha1":
                    // Selects the node schema, which requires apiVersion, clusterName and spec
                    // with masters and workers arrays.
                    userSchema = "nodeConfigSchema_v1alpha1";
                    break;
                case "lima/clusterconfig/v1alpha2":
                    // Selects the cluster schema, whose spec requires clusterName, masterHost,
                    // kubernetesVersion, apiEndpoint and pluginNetwork.
                    userSchema = "clusterConfigSchema_v1alpha2";
                    break;			
                default:
                    // The message is logged before the throw, so the log records the rejection
                    // even though the caller gets an exception and not a false result.
                    logManager.Error(logChannel, "APIVersion not supported.");
                    throw new Exception("APIVersion not supported.");
            }
            // The keys must match the names set in the switch above, or ValidateOutput is asked
            // for a schema that was never registered.
            IDictionary<string,JsonSchema> schemas = new Dictionary<string,JsonSchema>(){
                                                {"nodeConfigSchema_v1alpha1", nodeConfigSchema_v1alpha1},
                                                {"clusterConfigSchema_v1alpha2", clusterConfigSchema_v1alpha2}
            };

            // A new File and Validator are built on every call around the caller's tree; only the
            // Validator property of the File is set.
            KubeOps.Commons.Fio.File file = new KubeOps.Commons.Fio.File(){Validator = new Validator(userConfig)};
            // Both schemata are registered even though only the one named by userSchema is
            // validated below.
            file.Validator.SetSchemata(schemas);
            
            // isValid is overwritten on each pass, so only the last entry decides the result,
            // while the faults of every failing entry are logged.
            foreach (KeyValuePair<IList<string>, bool> kvp in file.Validator.ValidateOutput(userSchema))
            {
                // The key holds the fault messages for this entry; it is only read when the entry
                // is invalid.
                IList<string> fault = kvp.Key;
                isValid = kvp.Value;
                // Valid entries are skipped silently; they only affect the returned value.
                if (isValid==false)
                {
                    foreach(string f in fault)
                    {
                        // Each message becomes its own error line, so one failing entry can
                        // produce several log lines.
                        logManager.Error(logChannel, f);
                    }
                }
            }
            
            // Stays false if the validator yields no entries at all.
            return isValid;	
        }	

        private static string toIp(uint ip)
        {
            // The shift binds tighter than the AND, so "ip >> 16 & 0xff" is (ip >> 16) & 0xff and
            // keeps only the second byte; the top byte needs no mask because a uint shifted right
            // by 24 leaves at most 8 bits.
            return String.Format("{0}.{1}.{2}.{3}", ip >> 24, ip >> 16 & 0xff, ip >> 8 & 0xff, ip & 0xff);
        }

        /// <summary>
        /// Both arguments must be in "a.b.c.d/n" form; the split on '.' and '/' gives five parts,
        /// and the fifth is the prefix length.
        /// </summary>
        public bool IsOverlap(string ipAddressA, string ipAddressB)
        {
            // Both parse failures caught below make the method return true, so malformed input
            // counts as overlapping.
            try
            {
                // A missing prefix leaves four parts, so reading index 4 throws
                // IndexOutOfRangeException, which is caught below.
                string[] splitAddressA = ipAddressA.Split('.', '/');
                string[] splitAddressB = ipAddressB.Split('.', '/');
                
                uint ipA = (Convert.ToUInt32(splitAddressA[0]) << 24) |
                    (Convert.ToUInt32(splitAddressA[1]) << 16) |
                    (Convert.ToUInt32(splitAddressA[2]) << 8) |
                    Convert.ToUInt32(splitAddressA[3]);
                    
                // Built the same way as ipA, so the two values can be compared as plain unsigned
                // numbers.
                uint ipB = (Convert.ToUInt32(splitAddressB[0]) << 24) |
                    (Convert.ToUInt32(splitAddressB[1]) << 16) |
                    (Convert.ToUInt32(splitAddressB[2]) << 8) |
                    Convert.ToUInt32(splitAddressB[3]);
            

                // The shift is done in 64 bits, so a prefix of 0 shifts all 32 bits out and gives a
                // mask of zero.
                int maskbitsA = Convert.ToInt32(splitAddressA[4]);
                uint maskA = UInt32.MaxValue;
                // For /24: 32 - 24 = 8, and 0xFFFFFFFF shifted left 8 in 64 bits is
                // 0xFFFFFF00FF... truncated back to 32 bits as 0xFFFFFF00. For /32 the shift is 0
                // and the mask stays all ones.
                maskA = (uint)((ulong)maskA << (32 - maskbitsA));

                // A and B may have different prefix lengths; each range uses its own mask.
                int maskbitsB = Convert.ToInt32(splitAddressB[4]);
                uint maskB = UInt32.MaxValue;
                maskB = (uint)((ulong)maskB << (32 - maskbitsB));
            
                // Stays false unless one of the two interval tests below matches.
                bool isInRange = false;
                uint smallestA, largestA, smallestB, largestB;

                smallestA = ipA & maskA;
                largestA = ipA | (maskA ^ UInt32.MaxValue);
                

                // The same lower bound for B, so an address given with host bits set is still
                // treated as its whole network.
                smallestB = ipB & maskB;
                // The same upper bound for B.
                largestB = ipB | (maskB ^ UInt32.MaxValue);
                
                if (smallestA <= smallestB && largestA >= smallestB)
                {
                    isInRange = true;
                }
                else if (smallestB <= smallestA && largestB >= smallestA)
                {
                    // The mirrored case where B starts first. Between them the two tests cover
                    // every pair of intervals that shares at least one address.
                    isInRange = true;
                }
            
                return isInRange;
            }
            catch (FormatException ex)
            {
                // Reached when an octet or the prefix is not a number, for example "10.0.x.0/8";
                // the exception goes to the console, not to ILogging.
                Console.WriteLine($"Exception: '{ex}'");
                // The pair is reported as overlapping, so a caller can't tell a parse failure from
                // a real overlap.
                return true;
            }
            catch (IndexOutOfRangeException ex)
            {
                Console.WriteLine($"Exception: '{ex}'");
                // Same result as a format error: true is returned.
                return true;
            }
        }        

        /// <summary>
        /// Parsed once per Verify instance; the field keys in this schema must match the property
        /// names of NodeConfigModel.
        /// </summary>
        private JsonSchema nodeConfigSchema_v1alpha1  = JsonSchema.FromText(@"
		{
    ""$schema"": ""http://json-schema.org/draft-07/schema#"",
    ""type"": ""object"",
    ""properties"": {
        ""apiVersion"": {
            ""type"": ""string""
        },
        ""clusterName"": {
            ""type"": ""string""
        },
        ""spec"": {
            ""type"": ""object"",
            ""properties"": {
                ""masters"": {
                    ""type"": ""array"",
                    ""items"": {
                        ""type"": ""object"",
                        ""properties"": {
                            ""host"": {
                                ""type"": ""string"",
                                ""pattern"": ""^.+$""
                            },
                            ""user"": {
                                ""type"": ""string""
                            },
                            ""password"": {
                                ""type"": ""string""
                            },
                            ""systemCpu"": {
                                ""type"": ""string"",
                                ""pattern"": ""^(0\\.[0-9]{0,2}[1-9])$|^[1-9][0-9]?$|^[1-4][0-9]{2}$|^(500)$|^([1-9][0-9]{0,4}m)$|^(500000m)$|^[1-4][0-9]{5}m$""
                            },
                            ""systemMemory"": {
                                ""type"": ""string"",
                                ""pattern"": ""^([+-]?[0-9.]+)([eEinumkKMGTP]*[-+]?[0-9]*)$""
                            }
                        },
                        ""required"": [ ""host"" ]
                    }
                },
                ""workers"": {
                    ""type"": ""array"",
                    ""items"": {
                        ""type"": ""object"",
                        ""properties"": {
                            ""host"": {
                                ""type"": ""string"",
                                ""pattern"": ""^.+$""
                            },
                            ""user"": {
                                ""type"": ""string""
                            },
                            ""password"": {
                                ""type"": ""string""
                            },
                            ""systemCpu"": {
                                ""type"": ""string"",
                                ""pattern"": ""^(0\\.[0-9]{0,2}[1-9])$|^[1-9][0-9]?$|^[1-4][0-9]{2}$|^(500)$|^([1-9][0-9]{0,4}m)$|^(500000m)$|^[1-4][0-9]{5}m$""
                            },
                            ""systemMemory"": {
                                ""type"": ""string"",
                                ""pattern"": ""^([+-]?[0-9.]+)([eEinumkKMGTP]*[-+]?[0-9]*)$""
                            }
                        },
                        ""required"": [ ""host"" ]
                    }
                }
            },
            ""required"": [ ""masters"", ""workers"" ],
            ""additionalProperties"": false
        }
    },
    ""required"": [ ""apiVersion"", ""clusterName"", ""spec"" ],
    ""additionalProperties"": false
}						
        ");  

        /// <summary>
        /// Boolean and number fields also accept strings, whose patterns limit them to "true",
        /// "false" or digits, so quoted YAML values still pass.
        /// </summary>
        private JsonSchema clusterConfigSchema_v1alpha2 = JsonSchema.FromText(@"
		{
    ""type"": ""object"",
    ""properties"": {
        ""type"": {
            ""type"": ""string""
        },
        ""apiVersion"": {
            ""type"": ""string""
        },
        ""spec"": {
            ""type"": ""object"",
            ""properties"": {
                ""clusterName"": {
                    ""type"": ""string"",
                    ""pattern"": ""^[a-zA-Z0-9_]+$""
                },
                ""masterUser"": {
                    ""type"": ""string"",
                    ""pattern"": ""^[a-zA-Z0-9_]+$""
                },
                ""masterPassword"": {
                    ""type"": ""string"",
                    ""pattern"": ""^.{3,128}$""
                },
                ""masterHost"": {
                    ""type"": ""string"",
                    ""pattern"": ""^(([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])\\.){3}([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])$|^(([a-zA-Z0-9]|[a-zA-Z0-9][a-zA-Z0-9-]*[a-zA-Z0-9])\\.)*([A-Za-z0-9]|[A-Za-z0-9][A-Za-z0-9-]*[A-Za-z0-9])$""
                },
                ""kubernetesVersion"": {
                    ""type"": ""string"",
                    ""pattern"": ""^([0-9]+\\.[0-9]+\\.[0-9]+)$""
                },
                ""registry"": {
                    ""type"": ""string"",
                    ""pattern"": ""^(?:[a-z0-9](?:[a-z0-9-]{0,61}[a-z0-9])?\\.)*[a-z0-9](?:[a-z0-9-]{0,61}[a-z0-9])?(\\/.*)?$""
                },
                ""useInsecureRegistry"": {
                    ""type"": [ ""string"", ""boolean"" ],
                    ""pattern"": ""^((true)|(false))$""
                },
                ""ignoreFirewallError"": {
                    ""type"": [ ""string"", ""boolean"" ],
                    ""pattern"": ""^((true)|(false))$""
                },
                ""firewall"": {
                    ""type"": ""string"",
                    ""pattern"": ""^(iptables|firewalld|nftables)$""
                },
                ""apiEndpoint"": {
                    ""type"": ""string"",
                    ""pattern"": ""^(?:[a-z0-9](?:[a-z0-9-]{0,61}[a-z0-9])?\\.)*[a-z0-9](?:[a-z0-9-]{0,61}[a-z0-9])?(?::\\d+)?$""
                },
                ""serviceSubnet"": {
                    ""type"": ""string"",
                    ""pattern"": ""((^|\\.)((25[0-5])|(2[0-4]\\d)|(1\\d\\d)|([1-9]?\\d))){4}/(?:\\d|[12]\\d|3[01])$""
                },
                ""podSubnet"": {
                    ""type"": ""string"",
                    ""pattern"": ""((^|\\.)((25[0-5])|(2[0-4]\\d)|(1\\d\\d)|([1-9]?\\d))){4}/(?:\\d|[12]\\d|3[01])$""
                },
                ""debug"": {
                    ""type"": [ ""string"", ""boolean"" ],
                    ""pattern"": ""^((true)|(false))$""
                },
                ""logLevel"": {
                    ""type"": ""string"",
                    ""pattern"": ""^v{1,5}$""
                },
                ""systemCpu"": {
                    ""type"": ""string"",
                    ""pattern"": ""^(0\\.[0-9]{0,2}[1-9])$|^[1-9][0-9]?$|^[1-4][0-9]{0,2}$|^(500)$|^([1-9][0-9]{0,4}m)$|^(500000m)$|^[1-4][0-9]{5}m$""
                },
                ""systemMemory"": {
                    ""type"": ""string"",
                    ""pattern"": ""^([+-]?[0-9.]+)([eEinumkKMGTP]*[-+]?[0-9]*)$""
                },
                ""sudo"": {
                    ""type"": [ ""string"", ""boolean"" ],
                    ""pattern"": ""^((true)|(false))$""
                },
                ""containerRuntime"": {
                    ""type"": ""string"",
                    ""pattern"": ""^(crio|docker|containerd)$""
                },
                ""pluginNetwork"": {
                    ""type"": ""object"",
                    ""properties"": {
                        ""type"": {
                            ""enum"": [ ""calico"", ""weave"" ]
                        },
                        ""parameters"": {
                            ""type"": ""object"",
                            ""properties"": {
                                ""weavePassword"": {
                                    ""type"": ""string"",
                                    ""pattern"": ""^([a-zA-Z0-9_]){9,128}$|^$""
                                }
                            }
                        }
                    },
                    ""if"": {
                        ""properties"": {
                            ""type"": {
                                ""const"": ""weave""
                            }
                        }
                    },
                    ""then"": {
                        ""properties"": {
                            ""parameters"": {
                                ""type"": ""object"",
                                ""properties"": {
                                    ""weavePassword"": {
                                        ""type"": ""string"",
                                        ""pattern"": ""^([a-zA-Z0-9_]){9,128}$|^$""
                                    }
                                },
                                ""required"": [ ""weavePassword"" ]
                            }
                        }
                    },
                    ""additionalProperties"": false
                },
                ""tmpCopyDir"": {
                    ""type"": ""string"",
                    ""pattern"": ""^(/[a-zA-Z0-9_-]+)+$""
                },
                ""rpmServer"": {
                    ""type"": ""string"",
                    ""pattern"": "".*""
                },
                ""auditLog"": {
                    ""type"": [ ""string"", ""boolean"" ],
                    ""pattern"": ""^((true)|(false))$""
                },
                ""auditLogPath"": {
                    ""type"": ""string""
                },
                ""serial"": {
                    ""type"": [ ""string"", ""integer"" ],
                    ""pattern"": ""^[0-9]+$""
                },
                ""seLinuxSupport"": {
                    ""type"": [ ""string"", ""boolean"" ],
                    ""pattern"": ""^((true)|(false))$""
                }
            },
            ""required"": [
                ""clusterName"",
                ""masterHost"",
                ""kubernetesVersion"",
                ""apiEndpoint"",
                ""pluginNetwork""
            ],
            ""additionalProperties"": false
        }
    },
    ""required"": [""apiVersion"", ""spec"" ]
}
      	
		");        

    }
}
