/*
 * Reads the process's command line against a set of argument definitions. Each argument starting
 * with the prefix is looked up by its full text, prefix included. A known argument takes the next
 * ArgCount arguments as its values. Unknown or short arguments are logged and skipped. The result
 * maps each argument name to its values.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace DalnoNor.Framework
{
    public class CommandLineArgDef
    {
        public string Name;
        public int ArgCount;

        public CommandLineArgDef(string name, int argCount)
        {
            this.Name = name;
            this.ArgCount = argCount;
        }
    }

    public class CommandLineArg
    {
        public string Key;
        public List<string> Values = new List<string>();

        public CommandLineArg(string key)
        {
            this.Key = key;
        }

        public static Dictionary<string, CommandLineArg> GetCommandLineArgs(CommandLineArgDef[] argDefs, string prefix = "-bl_")
        {
            Dictionary<string, CommandLineArgDef> defTable = new Dictionary<string, CommandLineArgDef>();

            for (int i = 0; i < argDefs.Length; ++i)
            {
                // Definition names must be unique, since Add throws on a repeated name, and they
                // must include the prefix to match.
                defTable.Add(argDefs[i].Name, argDefs[i]);
            }

            Dictionary<string, CommandLineArg> table = new Dictionary<string, CommandLineArg>();

            string[] args = Environment.GetCommandLineArgs();

            for (int i = 0; i < args.Length; ++i)
            {
                if (args[i].StartsWith(prefix))
                {
                    CommandLineArgDef declaration;

                    if (defTable.TryGetValue(args[i], out declaration))
                    {
                        // Example: for args ["game","-bl_level","3"] at i=1, 3-1-1=1 remains,
                        // which is enough for ArgCount 1. With ArgCount 2 the argument is logged,
                        // and the following arguments are then scanned normally.
                        if ((args.Length - i - 1) < declaration.ArgCount)
                        {
                            Debug.Log("Not enough arguments for command: " + args[i] + ". Expected " + declaration.ArgCount);
                        }
                        else
                        {
                            CommandLineArg command = new CommandLineArg(args[i]);

                            // Advancing i makes the outer loop skip the taken values, even ones
                            // that start with the prefix.
                            for (int j = declaration.ArgCount; j > 0; --j)
                            {
                                ++i;
                                command.Values.Add(args[i]);
                            }

                            // The same argument given twice on the command line makes this Add
                            // throw.
                            table.Add(command.Key, command);
                        }
                    }
                    else
                    {
                        Debug.Log("Unknown commandline arg: " + args[i]);
                    }
                }
            }

            return table;
        }

    }
}
