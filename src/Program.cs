/*
 * Reads a copy job from the file named by the first command-line argument and runs it through
 * CopyManager in a fixed order: PreCopy once, then Copy for each selected table, then PostCopy
 * once. Failures are stored as messages on the job or on the table and turned into the process
 * exit code.
 */
using zalrovia.SqlCopy.Data;
using zalrovia.SqlCopy.Objects;
using CommandLine;
using System;
using System.Linq;

namespace zalrovia.SqlCopy.Console1.App
{
    class Program
    {

        class Options
        {
            /// <summary>
            /// Value(0) binds the first positional argument, so the path is passed without an
            /// option name.
            /// </summary>
            [Value(0)]
            public string FileName
            {
                get;
                set;
            }
        }

        static void Main(string[] args)
        {
            // Exit codes: 0 when nothing failed, -1 after any table or finishing-step error, -2
            // after a preparing-step error, -3 for argument errors, -4 when no file name is given,
            // -5 when the file does not exist.
            int exit = 0;

            var result = CommandLine.Parser.Default.ParseArguments<Options>(args);

            if (!result.Errors.Any())
            {
                var fileName = result.Value.FileName;

                if (!String.IsNullOrEmpty(fileName))
                {
                    if (System.IO.File.Exists(fileName))
                    {
                        var cObj = CopyObject.Read(fileName);
                        // A null result from Read skips all copying and leaves the exit code at 0.
                        if (cObj != null)
                        {
                            var mgr = new CopyManager(cObj);
                            try
                            {
                                mgr.PreCopy();
                            }
                            catch (Exception ex)
                            {
                                cObj.PreCopyStatus = ex.Message;
                                // Exiting here means no table is copied and PostCopy never runs.
                                Environment.Exit(-2);
                            }

                            foreach (var tab in cObj.Tables)
                            {
                                try
                                {
                                    // Unselected tables are passed over with their CopyStatus left
                                    // untouched, so they count as neither success nor failure.
                                    if (tab.Selected)
                                    {
                                        mgr.Copy(tab);
                                        tab.CopyStatus = CopyStatusEnum.Success;
                                        Console.WriteLine("Success " + tab.Name);
                                    }

                                }
                                catch (Exception ex)
                                {
                                    tab.Message = ex.Message;
                                    tab.CopyStatus = CopyStatusEnum.Error;
                                    Console.WriteLine("Error " + tab.Name);

                                    // Setting exit instead of leaving the loop lets the later
                                    // tables still be copied.
                                    exit = -1;
                                }
                            }

                            try
                            {
                                // Runs even when some tables failed, because table errors are
                                // caught inside the loop.
                                mgr.PostCopy();
                            }
                            catch (Exception ex)
                            {
                                cObj.PostCopyStatus = ex.Message;

                                exit = -1;
                            }
                        }
                    }
                    else
                        exit = -5;
                }
                else
                    exit = -4;
            }
            else
                exit = -3;


            Environment.Exit(exit);
        }
    }
}
