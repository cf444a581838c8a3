/*
 * Holds the static catalogue of built-in expression functions and operators, the current plugin
 * function list, and the code that turns a catalogue entry into a function object. The Operators
 * and Functions arrays are the lookup source for GetOperator, GetFunction and GetFunctionByName.
 * PopulateTree takes entries from these arrays by FunctionType and places them into fixed category
 * nodes of a WinForms TreeView. It then adds plugin functions, a retentive category and an "All"
 * category, which is built by copying every function node already in the tree.
 * UpdatePluginFunctions replaces the shared PluginFunctions list, so plugin functions only show up
 * in the tree and in name lookups after it has run. CreateFunction maps an entry's type, and for
 * some types the text-ness of the parsed arguments, to a concrete function class.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using qualelia.Expressions.Functions.Diagnose;
using qualelia.Expressions.Plugin;
using qualelia.NET;
using qualelia.Utility;

namespace qualelia.Expressions.Functions
{
    /////////////////////////////////////////////////////////////////////////////
    // This class defines the availlable functions.
    /////////////////////////////////////////////////////////////////////////////
    public static class FunctionTable
    {
        /// <summary>
        /// Installs a new plugin list and adds a localized static-parameters note to the
        /// description of each plugin function whose prototype has a '*' after its first character.
        /// The SortedList is kept by reference, not copied. Its values must be PluginInfo, because
        /// the foreach casts each one. Descriptions are changed in place on the shared objects, so
        /// passing the same PluginInfo objects again appends the note a second time.
        /// </summary>
        public static void UpdatePluginFunctions(SortedList newPluginFunctions)
        {
            // Assigned before the loop so that the loop, GetFunctionByName and PopulateTree all
            // read the new list. The property setter is private, so in this file this is the only
            // place where the list is replaced.
            PluginFunctions = newPluginFunctions;

            // Two separator variants keep the gap before the note the same. A description ending
            // in "\r\n" gets one more line break, while one without it gets two. Either way,
            // exactly one blank line ends up before the note.
            string sad = "\r\n" + Localizer.GetString("StaticParametersInfo");
            string sad1 = "\r\n\r\n" + Localizer.GetString("StaticParametersInfo");

            // Only PluginFunctions is walked, so the built-in Functions entries never receive the
            // note, even though their prototypes also use '*'.
            foreach (PluginInfo p in PluginFunctions.Values)
            {
                foreach (PluginFunctionInfo pfi in p.Functions)
                {
                    // In prototypes such as "LP('Expression', 'Omega*', 'Reset=0')", a '*' marks a
                    // parameter. IndexOf returns -1 when there is no '*', and a '*' at index 0 is
                    // also rejected by the > 0 test.
                    if (pfi.Prototype.IndexOf('*') > 0)
                    {
                        // EndsWith with a string argument uses a culture-sensitive comparison. For
                        // the plain "\r\n" suffix this only decides which separator is prepended.
                        if (pfi.Description.EndsWith("\r\n"))
                        {
                            pfi.Description += sad;
                        }
                        else
                        {
                            pfi.Description += sad1;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the whole tree on each call, in this order: a clear, then the built-in
        /// categories, then the Retentive and Plugins nodes, and finally an "All" node inserted at
        /// the top. A null filter allows every function; otherwise filter.IsAllowed(name) decides.
        /// Category nodes carry their resource key string as Tag. Function nodes carry their
        /// PluginFunctionInfo as Tag, and the placement of plugin functions and the "All"
        /// collection both depend on these Tag kinds.
        /// </summary>
        public static void PopulateTree(TreeView tree, IFilterFunctions filter = null)
        {
            // Suspends redrawing until EndUpdate at the end of the method. The two calls must stay
            // paired, because there is no try/finally around the rebuild.
            tree.BeginUpdate();
            tree.Nodes.Clear();
            // The image indices used below must exist in this list. Category nodes use 2, function
            // nodes use 1, and plugin nodes use 2 when unselected and 3 when selected.
            tree.ImageList = DiagnoseTreeImageList.FunctionList;

            // Orders entries by Name with string.CompareTo, which compares using the current
            // culture. The same comparer is used for every category and for the retentive list.
            IComparer<PluginFunctionInfo> comp = new FunctionComparer();

            // One list is reused for each category through Clear and AddRange. The capacity only
            // pre-sizes it to the built-in total.
            List<PluginFunctionInfo> lst = new List<PluginFunctionInfo>(Functions.Length + Operators.Length);
            //"Logical"
            lst.Clear();
            // Binary operators come from Operators, and other entries come from Functions. Each
            // type listed here must exist in the array it is looked up in. A missing one yields
            // null, which the comparer or the filter would then dereference through Name.
            lst.AddRange(new[] {                
                GetOperator(FunctionType.Or),
                GetOperator(FunctionType.Xor),
                GetOperator(FunctionType.And),
                GetOperator(FunctionType.BwAnd),
                GetOperator(FunctionType.BwOr),
                GetOperator(FunctionType.BwXor),
                GetFunction(FunctionType.BwNot),
                GetOperator(FunctionType.NotEqual),
                GetOperator(FunctionType.Equal),                              
                GetOperator(FunctionType.GreaterOrEqual),
                GetOperator(FunctionType.Greater),
                GetOperator(FunctionType.LessOrEqual),
                GetOperator(FunctionType.Less),
                GetFunction(FunctionType.Not),
                GetFunction(FunctionType.True),
                GetFunction(FunctionType.False),
                GetFunction(FunctionType.If),
                GetFunction(FunctionType.Switch),
                GetFunction(FunctionType.OneShot),
                GetFunction(FunctionType.SetReset),
                GetFunction(FunctionType.ExtendPulse),
                GetFunction(FunctionType.Ton),
                GetFunction(FunctionType.Tof),
                GetFunction(FunctionType.Tp),
                GetFunction(FunctionType.RisingEdge),
                GetFunction(FunctionType.FallingEdge),
                GetFunction(FunctionType.Toggle)
            });
            // Filtering removes elements without reordering the rest, so doing it before or after
            // the sort gives the same category contents.
            KeepAllowedFunctions(lst, filter);
            lst.Sort(comp);
            // The constructor takes text, image index and selected image index. The Tag string,
            // not the localized text, is what plugin placement and AddAllFunctions compare
            // against.
            TreeNode catLogical = new TreeNode(Localizer.GetString("CatLogical"), 2, 2);
            catLogical.Tag = "CatLogical";
            // AddNodes skips hidden entries, so a category can end up with fewer nodes than the
            // list holds after filtering.
            AddNodes(catLogical.Nodes, lst);
            tree.Nodes.Add(catLogical);

            lst.Clear();
            // The "Add" entry for FunctionType.Sum comes from Functions. The "+" operator for
            // FunctionType.Add comes from Operators, so both appear here as separate nodes.
            lst.AddRange(new[] {
                GetOperator(FunctionType.Subtract),                
                GetOperator(FunctionType.Add),                
                GetOperator(FunctionType.Divide),                
                GetOperator(FunctionType.Multiply),
                GetFunction(FunctionType.Mod),
                GetFunction(FunctionType.Abs),
                GetFunction(FunctionType.Pow),
                GetFunction(FunctionType.Sqrt),
                GetFunction(FunctionType.Exp),
                GetFunction(FunctionType.Log),
                GetFunction(FunctionType.Log10),
                GetFunction(FunctionType.Diff),
                GetFunction(FunctionType.Int),
                GetFunction(FunctionType.Truncate),
                GetFunction(FunctionType.Round),
                GetFunction(FunctionType.Ceiling),
                GetFunction(FunctionType.Floor),
                GetFunction(FunctionType.Sum),
                GetFunction(FunctionType.Eff)
            });
            KeepAllowedFunctions(lst, filter);
            lst.Sort(comp);
            TreeNode catMath = new TreeNode(Localizer.GetString("CatMath"), 2, 2);
            catMath.Tag = "CatMath";
            AddNodes(catMath.Nodes, lst);
            tree.Nodes.Add(catMath);

            lst.Clear();
            // Every entry listed here is fetched with GetFunction, so each type must exist in
            // Functions.
            lst.AddRange(new[] {
                GetFunction(FunctionType.ACos),
                GetFunction(FunctionType.ASin),
                GetFunction(FunctionType.ATan),
                GetFunction(FunctionType.Cos),
                GetFunction(FunctionType.Sin),
                GetFunction(FunctionType.Tan),
                GetFunction(FunctionType.Pi)});
            KeepAllowedFunctions(lst, filter);
            lst.Sort(comp);
            TreeNode catGonio = new TreeNode(Localizer.GetString("CatGonio"), 2, 2);
            catGonio.Tag = "CatGonio";
            AddNodes(catGonio.Nodes, lst);
            tree.Nodes.Add(catGonio);

            // statistical functions
            lst.Clear();
            // PeakToPeak, CrestFInTime and EffInTime are defined in Functions but listed in no
            // category. They are not retentive either, so they never reach the tree or the "All"
            // node.
            lst.AddRange(new[]
            {
                GetFunction(FunctionType.Min),
                GetFunction(FunctionType.Min2),
                GetFunction(FunctionType.MinInTime),
                GetFunction(FunctionType.MMin),
                GetFunction(FunctionType.MMinDynamic),
                GetFunction(FunctionType.Max),
                GetFunction(FunctionType.Max2),
                GetFunction(FunctionType.MaxInTime),
                GetFunction(FunctionType.MMax),
                GetFunction(FunctionType.MMaxDynamic),
                GetFunction(FunctionType.Avg),
                GetFunction(FunctionType.Avg2),
                GetFunction(FunctionType.AvgInTime),
                GetFunction(FunctionType.MAvg),
                GetFunction(FunctionType.MAvgOnTrigger),
                GetFunction(FunctionType.Stddev),
                GetFunction(FunctionType.Stddev2),
                GetFunction(FunctionType.StddevInTime),
                GetFunction(FunctionType.MStddev),
                GetFunction(FunctionType.SkewnessInTime),
                GetFunction(FunctionType.KurtosisInTime),
                GetFunction(FunctionType.MSkewness),
                GetFunction(FunctionType.MKurtosis),
                GetFunction(FunctionType.Median2),
                GetFunction(FunctionType.MedianInTime),
                GetFunction(FunctionType.MMedian)
            });
            KeepAllowedFunctions(lst, filter);
            lst.Sort(comp);
            TreeNode catStat = new TreeNode(Localizer.GetString("CatStat"), 2, 2);
            catStat.Tag = "CatStat";
            AddNodes(catStat.Nodes, lst);
            tree.Nodes.Add(catStat);

            // trigger functions
            lst.Clear();
            // The four trigger types each have one entry in Functions, so the category has at most
            // four children.
            lst.AddRange(new[]
            {
                GetFunction(FunctionType.TriggerLevel),
                GetFunction(FunctionType.TriggerEdge),
                GetFunction(FunctionType.TriggerConstant),
                GetFunction(FunctionType.TriggerChangeRate)
            });
            KeepAllowedFunctions(lst, filter);
            lst.Sort(comp);
            TreeNode catTrigger = new TreeNode(Localizer.GetString("CatTrigger"), 2, 2);
            catTrigger.Tag = "CatTrigger";
            AddNodes(catTrigger.Nodes, lst);
            tree.Nodes.Add(catTrigger);

            // text functions
            lst.Clear();
            // GetFunction(FunctionType.CompareText) returns the first matching entry, which is
            // "CompareText". The "TextCompare" entry with the same type is therefore never shown
            // in the tree.
            lst.AddRange(new[]
            {
                GetFunction(FunctionType.CompareText),
                GetFunction(FunctionType.FindText),
                GetFunction(FunctionType.ConcatText),
                GetFunction(FunctionType.TrimText),
                GetFunction(FunctionType.ReplaceText),
                GetFunction(FunctionType.ReplaceNonPrintableChars),
                GetFunction(FunctionType.MidText),
                GetFunction(FunctionType.DeleteText),
                GetFunction(FunctionType.InsertText),
                GetFunction(FunctionType.TextLength),
                GetFunction(FunctionType.ConvertToText),
                GetFunction(FunctionType.ConvertFromText),
                GetFunction(FunctionType.CharValue),
                GetFunction(FunctionType.CountText),
                GetFunction(FunctionType.CharsToText)
            });
            // Here the sort runs before the filter. Removing elements keeps the remaining order,
            // so the result matches the other categories.
            lst.Sort(comp);
            KeepAllowedFunctions(lst, filter);
            
            TreeNode catText = new TreeNode(Localizer.GetString("CatText"), 2, 2);
            catText.Tag = "CatText";
            AddNodes(catText.Nodes, lst);
            tree.Nodes.Add(catText);


            // misc functions
            lst.Clear();
            // Contains the zero-argument entries T and the multi-type entries LastChangeOf and
            // GenerateSignal; all must be found in Functions or the sort below fails on null.
            lst.AddRange(new[] {
                GetFunction(FunctionType.Sign),
                GetFunction(FunctionType.T),
                GetFunction(FunctionType.GetIntBit),
                GetFunction(FunctionType.GetFloatBit),
                GetFunction(FunctionType.PulseFreq),
                GetFunction(FunctionType.Count),
                GetFunction(FunctionType.CountUpDown),
                GetFunction(FunctionType.LimitAlarm),
                GetFunction(FunctionType.WindowAlarm),
                GetFunction(FunctionType.DWORD),
                GetFunction(FunctionType.Delay),
                GetFunction(FunctionType.VarDelay),
                GetFunction(FunctionType.Hold),
                GetFunction(FunctionType.Once),
                GetFunction(FunctionType.ElapsedTime),
                GetFunction(FunctionType.GenerateSignal),
                GetFunction(FunctionType.GenerateText),
                GetFunction(FunctionType.GetSignalMetadata),
                GetFunction(FunctionType.LastChangeOf)
            });
            // Filtering is applied to the misc list just as to the others, so a filter that
            // rejects every name leaves an empty but still present category node.
            KeepAllowedFunctions(lst, filter);
            lst.Sort(comp);
            
            TreeNode catMisc = new TreeNode(Localizer.GetString("CatMisc"), 2, 2);
            catMisc.Tag = "CatMisc";
            AddNodes(catMisc.Nodes, lst);
            tree.Nodes.Add(catMisc);

            // Diagnose functions
            lst.Clear();
            // GetDiagnoseFunctions returns a fresh list on each call, so copying its items here
            // cannot change a shared collection.
            foreach (FunctionInfo fi in GetDiagnoseFunctions())
            {
                lst.Add(fi);
            }
            KeepAllowedFunctions(lst, filter);
            // This is the only built-in category that is skipped when filtering leaves it empty.
            // Every other category, plus the Retentive and Plugins nodes, is added even with no
            // children.
            if (lst.Count > 0)
            {
                lst.Sort(comp);
                TreeNode catDiagnose = new TreeNode(Localizer.GetString("CatDiag"), 2, 2);
                catDiagnose.Tag = "CatDiag";
                AddNodes(catDiagnose.Nodes, lst);
                tree.Nodes.Add(catDiagnose);
            }

            // filter
            lst.Clear();
            // A one-element list still goes through the filter and the sort, so the Filters node
            // follows the same pattern as the other categories.
            lst.AddRange(new[] { GetFunction(FunctionType.LP) });
            KeepAllowedFunctions(lst, filter);
            lst.Sort(comp);

            TreeNode catFilter = new TreeNode(Localizer.GetString("CatFilters"), 2, 2);
            catFilter.Tag = "CatFilters";
            AddNodes(catFilter.Nodes, lst);
            tree.Nodes.Add(catFilter);

            //init list for retentive functions
            var lstRetentive = new List<PluginFunctionInfo>();
            // add retentive functions (denoted by retentive flag)
            foreach (FunctionInfo fi in Functions)
            {
                // Retentive built-ins are collected from the whole Functions array, not from the
                // category lists. An entry therefore counts here even if no category names it.
                // Hidden entries are dropped later by AddNodes.
                if ((filter == null || filter.IsAllowed(fi.Name)) 
                    && fi.IsRetentive)
                {
                    if (filter == null || filter.IsAllowed(fi.Name))
                        lstRetentive.Add(fi);
                }
            }


            // The Retentive node is added to the tree now, before the plugin loop, so that loop
            // treats it as a candidate category. It stays empty until the retentive list is
            // complete, and is filled after the plugin loop.
            TreeNode catRetentive = new TreeNode(Localizer.GetString("CatRetentive"), 2, 2);
            catRetentive.Tag = "CatRetentive";
            tree.Nodes.Add(catRetentive);

            // The Plugins node text is a fixed string rather than a localized one. The node is
            // only added to the tree after the loop, so the category scan inside the loop never
            // sees it.
            TreeNode nodePlugin = new TreeNode("Plugins", 2, 2);
            nodePlugin.Tag = "Plugins";
            // Uses index access so that both key and value are available. SortedList keeps its
            // keys sorted, so plugin nodes appear in key order.
            for (int i = 0; i < PluginFunctions.Count; i++)
            {
                // The values must be PluginInfo and the keys strings, otherwise these casts throw
                // InvalidCastException.
                var pinfo = (PluginInfo)PluginFunctions.GetByIndex(i);
                var sKey = (string)PluginFunctions.GetKey(i);
                //special case
                if (sKey == "~cytaRioServer~")
                {
                    // Each function of the special entry is handled independently. One that is
                    // skipped by the cast, the hidden check or the filter does not affect the
                    // others.
                    foreach (var fInfo in pinfo.Functions)
                    {
                        //cast to derived class
                        var pdaFunc = fInfo as cytaRioServerFunctionInfo;
                        // The "as" cast turns entries that are not of the derived type into null,
                        // so they are skipped rather than throwing. Hidden functions are skipped
                        // as well.
                        if (pdaFunc != null && !pdaFunc.IsHidden)
                        {
                            if (filter == null || filter.IsAllowed(pdaFunc.Name))
                            {
                                // Added to the retentive list once per function, even when the
                                // function is placed in several categories.
                                if (pdaFunc.IsRetentive)
                                    lstRetentive.Add(pdaFunc);

                                //show the function in every matching category
                                foreach (TreeNode categoryNode in tree.Nodes)
                                {
                                    // Every top-level node present here has a string Tag, so the
                                    // null branch only applies if a node with another Tag type is
                                    // added before this loop.
                                    string category = categoryNode.Tag as string;
                                    if (category == null || pdaFunc.Category.Contains(category))
                                    {
                                        TreeNode tn = categoryNode;
                                        TreeNode fiNode = new TreeNode(pdaFunc.Name, 1, 1);
                                        fiNode.Tag = pdaFunc;

                                        // Scans the category's children for the first one whose
                                        // text sorts after the function name, so the new node
                                        // keeps the category ordered. Example: with children
                                        // "Abs", "Pow" and "Sqrt", inserting "Rms" stops at "Sqrt"
                                        // with i2 = 2. A name equal to an existing child is placed
                                        // after it.
                                        int i2 = 0;
                                        while (i2 < tn.Nodes.Count)
                                        {
                                            if (pdaFunc.Name.CompareTo(tn.Nodes[i2].Text) < 0)
                                            {
                                                break;
                                            }
                                            ++i2;
                                        }
                                     

                                        // When no larger child exists, i2 equals the child count
                                        // and the node is appended.
                                        if (i2 == tn.Nodes.Count)
                                            tn.Nodes.Add(fiNode);
                                        else
                                            tn.Nodes.Insert(i2, fiNode);
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Each other plugin gets its own node under Plugins. Its Tag is the
                    // PluginInfo, which is neither a string nor function info, so AddAllFunctions
                    // recurses into it.
                    TreeNode plugNode = new TreeNode(sKey, 2, 3);
                    plugNode.Tag = pinfo;
                    foreach (PluginFunctionInfo fi in pinfo.Functions)
                    {
                        // Unlike the built-ins, which are only hidden-filtered in AddNodes, hidden
                        // plugin functions are kept out of both the plugin node and the retentive
                        // list.
                        if (!fi.IsHidden)
                        {
                            if (filter == null || filter.IsAllowed(fi.Name))
                            {
                                if (fi.IsRetentive)
                                    lstRetentive.Add(fi);

                                // Plugin functions keep the plugin's own order and are not sorted,
                                // unlike the built-in categories.
                                TreeNode fNode = new TreeNode(fi.Name, 1, 1);
                                fNode.Tag = fi;
                                plugNode.Nodes.Add(fNode);
                            }
                        }
                    }
                    // The plugin node is added even when the filter removed all of its functions,
                    // so it can appear empty.
                    nodePlugin.Nodes.Add(plugNode);
                }
            }
            tree.Nodes.Add(nodePlugin);

            //add retentive functions to node
            lstRetentive.Sort(comp);
            AddNodes(catRetentive.Nodes, lstRetentive);


            //"All"
            List<TreeNode> lstFunctions = new List<TreeNode>();
            // Collects copies of function nodes from every category and plugin node, except
            // Retentive, whose entries also sit in other categories. This must run before catAll
            // is inserted, which it is, so the new node is never scanned.
            AddAllFunctions(tree.Nodes, lstFunctions);
            var catAll = new TreeNode(Localizer.GetString("CatAll"), 2, 2);
            catAll.Tag = "CatAll";

            //sort
            lstFunctions.Sort(new TreeNodeComparer());
            RemoveDuplicatesFromSortedList(lstFunctions);
            catAll.Nodes.AddRange(lstFunctions.ToArray());
            // Inserted at index 0 so that "All" is the first top-level node, above the categories
            // added earlier.
            tree.Nodes.Insert(0, catAll);

            tree.EndUpdate();
        }


        /// <summary>
        /// Lists the diagnose entries. PopulateTree only adds their category when the filter leaves
        /// at least one of them. Both types must exist in Functions.
        /// </summary>
        internal static List<FunctionInfo> GetDiagnoseFunctions()
        {
            return new List<FunctionInfo>
            {
                GetFunction(FunctionType.PerformanceCounter),
                GetFunction(FunctionType.Ping)
            };
        }

        /// <summary>
        /// Expects the list to be sorted by Text already. It walks backward and compares each node
        /// with the next one, so a removal never shifts an index that is still to be visited.
        /// Example: [A, B, B, B, C] loses the B nodes at indices 2 and 1, leaving [A, B, C], which
        /// keeps the last node of each run. Lists with fewer than two nodes are returned unchanged.
        /// </summary>
        private static void RemoveDuplicatesFromSortedList(List<TreeNode> nodes)
        {

            for (int i = nodes.Count - 2; i >= 0; i--)
            {
                // Equal texts are detected with ordinal string equality, and the node at i is
                // removed while the node at i + 1 is kept.
                if (nodes[i].Text == nodes[i + 1].Text)
                {
                    nodes.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Removes the entries the filter rejects, in place on the caller's list. A null filter
        /// leaves the list untouched. Iterating from the end keeps the indices valid while removing
        /// and preserves the order of the remaining entries.
        /// </summary>
        private static void KeepAllowedFunctions(List<PluginFunctionInfo> availableFunctions, IFilterFunctions filter)
        {
            if (filter == null)
                return;

            for (int i = availableFunctions.Count - 1; i >= 0; i--)
            {
                if (!filter.IsAllowed(availableFunctions[i].Name))
                {
                    availableFunctions.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Recursively copies every node tagged with function info into allFunctions. Other nodes
        /// that have children are descended into, except the Retentive category. New nodes are
        /// created because a WinForms TreeNode can belong to only one collection. The Tag object is
        /// shared with the original, not copied.
        /// </summary>
        internal static void AddAllFunctions(TreeNodeCollection nodes, List<TreeNode> allFunctions)
        {
            foreach (TreeNode node in nodes)
            {
                // Built-in FunctionInfo entries are stored in PluginFunctionInfo lists in this
                // file, so both built-in and plugin function nodes pass this test.
                if (node.Tag is PluginFunctionInfo)
                {
                    var tn = new TreeNode(node.Text, node.ImageIndex, node.SelectedImageIndex);
                    tn.Tag = node.Tag;
                    allFunctions.Add(tn);
                }
                else if ((node.Nodes.Count > 0) && ((node.Tag as string) != "CatRetentive"))
                {
                    AddAllFunctions(node.Nodes, allFunctions);
                }
            }
        }

        /// <summary>
        /// Turns a function list into nodes in its given order, so callers sort first, and skips
        /// hidden entries. Building an array and making a single AddRange call adds all of them to
        /// the collection at once.
        /// </summary>
        public static void AddNodes(TreeNodeCollection nodeList,
                               List<PluginFunctionInfo> funcList)
        {
            List<TreeNode> lstNodes = new List<TreeNode>(funcList.Count);
            foreach (PluginFunctionInfo fi in funcList)
            {
                if (!fi.IsHidden)
                {
                    TreeNode tn = new TreeNode(fi.Name, 1, 1);
                    tn.Tag = fi;
                    lstNodes.Add(tn);
                }
            }

            nodeList.AddRange(lstNodes.ToArray());
        }

        /// <summary>
        /// Passing no arguments selects the default variant for every type: numeric instead of
        /// text, and two-argument Max2 and Min2. It also skips the argument type checks done in the
        /// overload.
        /// </summary>
        public static IExpressionFunction CreateFunction(FunctionInfo info)
        {
            return CreateFunction(info, null);
        }

        /// <summary>
        /// Returns a new function object for info.type. For If, Switch, OneShot, Delay, VarDelay,
        /// SampleAndHold, SampleOnce, LastChangeOf, Max2 and Min2, the parsed args choose the
        /// variant. Each element of args is cast to IExpressionItem. Types without a case here,
        /// such as Pi, T, True and False, reach the default branch and get null.
        /// </summary>
        internal static IExpressionFunction CreateFunction(FunctionInfo info, ArrayList args)
        {
            switch (info.type)
            {
                case FunctionType.Abs: return new AbsFunction(info);
                case FunctionType.ACos: return new ACosFunction(info);
                case FunctionType.Add: return new AddFunction(info);
                case FunctionType.And: return new AndFunction(info);

                case FunctionType.ASin: return new ASinFunction(info);
                case FunctionType.ATan: return new ATanFunction(info);

                case FunctionType.Cos: return new CosFunction(info);
                case FunctionType.Divide: return new DivideFunction(info);

                case FunctionType.Equal: return new EqualFunction(info);
                case FunctionType.Exp: return new ExpFunction(info);
                case FunctionType.Greater: return new GreaterFunction(info);
                case FunctionType.GreaterOrEqual: return new GreaterOrEqualFunction(info);

                case FunctionType.Less: return new LessFunction(info);
                case FunctionType.LessOrEqual: return new LessOrEqualFunction(info);

                case FunctionType.Log: return new LogFunction(info);
                case FunctionType.Log10: return new Log10Function(info);

                case FunctionType.Max: return new MaxFunction(info);
                case FunctionType.Min: return new MinFunction(info);

                // More than two arguments select the N-ary class. Example: Max2(a, b, c) has
                // args.Count = 3 and gets MaxNFunction, while Max2(a, b) or null args get
                // Max2Function.
                case FunctionType.Max2:
                    if (args != null && args.Count > 2)// n > 2
                        return (new MaxNFunction(info));
                    return (new Max2Function(info));
                // The same split as Max2: more than two arguments give MinNFunction, and otherwise
                // Min2Function is used.
                case FunctionType.Min2:
                    if (args != null && args.Count > 2)// n > 2
                        return (new MinNFunction(info));
                    return new Min2Function(info);

                case FunctionType.Mod: return new ModFunction(info);
                case FunctionType.Multiply: return new MultiplyFunction(info);
                case FunctionType.Not: return new NotFunction(info);
                case FunctionType.NotEqual: return new NotEqualFunction(info);
                case FunctionType.Or: return new OrFunction(info);
                case FunctionType.Pow: return new PowFunction(info);
                case FunctionType.Sign: return new SignFunction(info);

                case FunctionType.Sin: return new SinFunction(info);
                case FunctionType.Sqrt: return new SqrtFunction(info);
                case FunctionType.Subtract: return new SubtractFunction(info);
                case FunctionType.Tan: return new TanFunction(info);
                case FunctionType.UnaryMin: return new UnaryMinFunction(info);
                case FunctionType.Xor: return new XorFunction(info);
                case FunctionType.GetIntBit: return new GetIntBitFunction(info);
                case FunctionType.GetFloatBit: return new GetFloatBitFunction(info);
                case FunctionType.Diff: return new DiffFunction(info);
                case FunctionType.PulseFreq:
                    return new PulseFreqFunction(info);
                case FunctionType.Int:
                    return new IntFunction(info);
                case FunctionType.LP:
                    return new LPFunction(info);
                case FunctionType.Count:
                    return new CountFunction(info);
                case FunctionType.CountUpDown:
                    return new CountUpDownFunction(info);
                case FunctionType.LimitAlarm:
                    return new LimitAlarmFunction(info);
                case FunctionType.WindowAlarm:
                    return new WindowAlarmFunction(info);
                // args[0] is the condition. args[1] and args[2] are the branches and must both be
                // text or both be non-text. A mismatch throws a localized Exception. Non-null args
                // must hold at least three items, which matches the 3..3 range declared for "If".
                case FunctionType.If:
                    bool textIf1 = false;
                    if (args != null)
                    {
                        textIf1 = ((IExpressionItem)args[1]).IsText;
                        if (((IExpressionItem)args[2]).IsText != textIf1)
                            throw new Exception(Localizer.GetString("IfArgumentsHaveDifferentTypes"));
                    }
                    if (textIf1)
                        return new IfTextFunction(info);
                    return new IfFunction(info);
                // The argument layout is Selector, Case, Value, ..., Default. Selector and cases
                // must agree on text-ness, and so must values and default. Together these two
                // checks choose one of four classes.
                case FunctionType.Switch:
                    bool textSwitch1 = false, textSwitch2 = false;
                    if (args != null)
                    {
                        textSwitch1 = ((IExpressionItem)args[0]).IsText;
                        // Checks the case labels at odd indices below the last one. Example: with
                        // six arguments [sel, c1, v1, c2, v2, def], indices 1 and 3 are checked
                        // against the selector.
                        for (int i = 1; i < args.Count - 1; i += 2)
                        {
                            if (((IExpressionItem)args[i]).IsText != textSwitch1)
                                throw new Exception(Localizer.GetString("SwitchArgumentsHaveDifferentTypes"));
                        }

                        // The last argument is the default, and its text-ness becomes the
                        // reference for the values. In the six-argument example, indices 2 and 4
                        // are then checked against it.
                        textSwitch2 = ((IExpressionItem)args[args.Count - 1]).IsText;
                        for (int i = 2; i < args.Count; i += 2)
                        {
                            if (((IExpressionItem)args[i]).IsText != textSwitch2)
                                throw new Exception(Localizer.GetString("SwitchValueArgumentsHaveDifferentTypes"));
                        }
                        // A valid call has the selector, pairs of case and value, and a default,
                        // so the count must be even. Example: five arguments with no default throw
                        // here. This check only runs after both type checks, so a type mismatch is
                        // reported first.
                        if ((args.Count & 1) != 0)
                            throw new Exception(Localizer.GetString("SwitchNoDefaultValue"));
                    }
                    // The first letter of the class suffix follows the selector and the second
                    // follows the values: T for text and N for non-text.
                    if (textSwitch1)
                    {
                        if (textSwitch2)
                            return new SwitchTTFunction(info);
                        else
                            return new SwitchTNFunction(info);
                    }
                    else
                    {
                        if (textSwitch2)
                            return new SwitchNTFunction(info);
                        else
                            return new SwitchNNFunction(info);
                    }

                case FunctionType.DWORD:
                    return new DwordFunction(info);

                case FunctionType.AvgInTime:
                    return new AvgInTimeFunction(info);
                case FunctionType.MAvgOnTrigger:
                    return new MAvgOnTriggerFunction(info);
                case FunctionType.MinInTime:
                    return new MinInTimeFunction(info);
                case FunctionType.MMin:
                    return new MMinFunction(info);
                case FunctionType.MaxInTime:
                    return new MaxInTimeFunction(info);
                case FunctionType.MMax:
                    return new MMaxFunction(info);
                case FunctionType.StddevInTime:
                    return new StddevInTimeFunction(info);
                case FunctionType.SkewnessInTime:
                    return new SkewnessInTimeFunction(info);
                case FunctionType.KurtosisInTime:
                    return new KurtosisInTimeFunction(info);
                case FunctionType.MSkewness:
                    return new MSkewness(info);
                case FunctionType.MKurtosis:
                    return new MKurtosis(info);
                case FunctionType.MAvg:
                    return new MAvgFunction(info);
                case FunctionType.Avg:
                    return new AvgFunction(info);
                case FunctionType.Stddev:
                    return new StddevFunction(info);
                case FunctionType.MStddev:
                    return new MStddevFunction(info);
                case FunctionType.MMedian:
                    return new MMedianFunction(info);
                case FunctionType.MedianInTime:
                    return new MedianInTimeFunction(info);
                case FunctionType.OneShot:
                    // The first argument's text-ness picks the text variant. With null args, the
                    // numeric class is returned. Delay, VarDelay, SampleAndHold and SampleOnce
                    // below follow the same rule.
                    if (args != null && ((IExpressionItem)args[0]).IsText)
                        return new OneShotTextFunction(info);
                    else
                        return new OneShotFunction(info);
                case FunctionType.SetReset:
                    return new SetResetFunction(info);

                case FunctionType.Delay:
                    if (args != null && ((IExpressionItem)args[0]).IsText)
                        return new DelayTextFunction(info);
                    else
                        return new DelayFunction(info);
                case FunctionType.VarDelay:
                    if (args != null && ((IExpressionItem)args[0]).IsText)
                        return new VarDelayTextFunction(info);
                    else
                        return new VarDelayFunction(info);

                case FunctionType.Truncate:
                    return new TruncateFunction(info);

                case FunctionType.Hold:
                    if (args != null && ((IExpressionItem)args[0]).IsText)
                        return new SampleAndHoldTextFunction(info);
                    else
                        return new SampleAndHoldFunction(info);

                case FunctionType.Once:
                    if (args != null && ((IExpressionItem)args[0]).IsText)
                        return new SampleOnceTextFunction(info);
                    else
                        return new SampleOnceFunction(info);

                case FunctionType.ElapsedTime:
                    return new ElapsedTimeFunction(info);

                case FunctionType.ExtendPulse:
                    return new ExtendPulseFunction(info);

                case FunctionType.TriggerEdge:
                    return new TriggerEdgeFunction(info);
                case FunctionType.TriggerLevel:
                    return new TriggerLevelFunction(info);
                case FunctionType.TriggerConstant:
                    return new TriggerConstantFunction(info);
                case FunctionType.TriggerChangeRate:
                    return new TriggerChangeRateFunction(info);

                case FunctionType.Eff:
                    return new EffFunction(info);

                case FunctionType.Round:
                    return new RoundFunction(info);

                case FunctionType.Ceiling:
                    return new CeilingFunction(info);

                case FunctionType.Floor:
                    return new FloorFunction(info);

                case FunctionType.CompareText:
                    return new CompareTextFunction(info);

                case FunctionType.GenerateSignal:
                    return new GenerateSignalFunction(info);

                case FunctionType.PerformanceCounter:
                    return new PerformanceCounterFunction(info);

                case FunctionType.Ton:
                    return new TonFunction(info);
                case FunctionType.Tof:
                    return new TofFunction(info);
                case FunctionType.Tp:
                    return new TpFunction(info);

                case FunctionType.FindText:
                    return new FindTextFunction(info);

                case FunctionType.Ping:
                    return new PingFunction(info);

                // Rising and falling edge share one class. Each receives its own info object,
                // which carries the differing type.
                case FunctionType.RisingEdge:
                case FunctionType.FallingEdge:
                    return new EdgeFunction(info);

                case FunctionType.Sum:
                    return new SumFunction(info);

                case FunctionType.Toggle:
                    return new ToggleFunction(info);

                case FunctionType.ConcatText:
                    return new ConcatTextFunction(info);
                case FunctionType.TrimText:
                    return new TrimTextFunction(info);
                case FunctionType.ReplaceText:
                    return new ReplaceTextFunction(info);
                case FunctionType.MidText:
                    return new MidTextFunction(info);
                case FunctionType.DeleteText:
                    return new DeleteTextFunction(info);
                case FunctionType.InsertText:
                    return new InsertTextFunction(info);
                case FunctionType.ReplaceNonPrintableChars:
                    return new ReplaceNonPrintableCharsFunction(info);
                case FunctionType.TextLength:
                    return new TextLengthFunction(info);

                case FunctionType.ConvertToText:
                    return new ConvertToTextFunction(info);
                case FunctionType.ConvertFromText:
                    return new ConvertFromTextFunction(info);
                case FunctionType.CharValue:
                    return new CharValueFunction(info);
                case FunctionType.CountText:
                    return new CountTextFunction(info);
                case FunctionType.GenerateText:
                    return new GenerateTextFunction(info);

                // Avg2, Stddev2 and Median2 always get their N-argument classes, without the
                // argument-count split used for Max2 and Min2.
                case FunctionType.Avg2:
                    return new AvgNFunction(info);
                case FunctionType.Stddev2:
                    return new StddevNFunction(info);
                case FunctionType.Median2:
                    return new MedianNFunction(info);
                case FunctionType.GetSignalMetadata:
                    return new GetSignalMetadataFunction(info);
                case FunctionType.PeakToPeak:
                    return new PeakToPeakFunction(info);
                case FunctionType.CrestFactorInTime:
                    return new CrestFactorInTimeFunction(info);
                case FunctionType.EffInTime:
                    return new EffInTimeFunction(info);
                // The bitwise operators come from Operators, except bw_NOT, which comes from
                // Functions. Every one of them maps to a class here.
                case FunctionType.BwAnd:
                    return new BwAnd(info);
                case FunctionType.BwOr:
                    return new BwOr(info);
                case FunctionType.BwXor:
                    return new BwXor(info);
                case FunctionType.BwNot:
                    return new BwNot(info);

                // Every argument must share the text-ness of the first one, otherwise a localized
                // Exception is thrown. The text class is chosen only when that shared kind is
                // text.
                case FunctionType.LastChangeOf:
                    bool textchangeOf = false;
                    if (args != null)
                    {
                        textchangeOf = ((IExpressionItem)args[0]).IsText;
                        var n = args.Count;
                        for (int i = 1; i < n; ++i)
                        {
                            if (((IExpressionItem)args[i]).IsText != textchangeOf)
                                throw new Exception(Localizer.GetString("LastChangeOfArgumentsHaveDifferentTypes"));
                        }
                    }
                    if (textchangeOf)
                        return new LastChangeOfTextFunction(info);// text version
                    return new LastChangeOfFunction(info);



                case FunctionType.MMaxDynamic:
                    return new MMaxDynamic(info);

                case FunctionType.MMinDynamic:
                    return new MMinDynamic(info);
                case FunctionType.CharsToText:
                    return new CharsToTextFunction(info);

                // Unmapped types return null rather than throwing, so callers must handle a null
                // result.
                default:
                    return null;
            }
        }

        #region Operators

        // unary minus
        public static FunctionInfo UnaryMinInfo =
                new FunctionInfo(0, "Unary -", 1, 1, FunctionType.UnaryMin,
                        ResultTypeEnum.Any,
                    "",
                    "",
                    FunctionFlags.IsBase);
        #endregion // Operators

        /// <summary>
        /// Binary operators, found by GetOperator through their type and by GetFunctionByName
        /// through their Name, such as "AND", compared case-insensitively. This constructor form
        /// takes no argument-count range. The leading integer differs per operator group.
        /// </summary>
        public static FunctionInfo[] Operators = {
            new FunctionInfo(7, "*", FunctionType.Multiply,
                ResultTypeEnum.Any,
                "OpMul",
                "*"),
            new FunctionInfo(7, "/", FunctionType.Divide,
                ResultTypeEnum.Any,
                "OpDiv",
                "/"),
            new FunctionInfo(6, "+", FunctionType.Add,
                ResultTypeEnum.Any,
                "OpPlus",
                "+"),
            new FunctionInfo(6, "-", FunctionType.Subtract,
                ResultTypeEnum.Any,
                "OpMin",
                "-"),
            new FunctionInfo(5, ">=", FunctionType.GreaterOrEqual,
                ResultTypeEnum.Logical,
                "OpGE",
                ">="),
            new FunctionInfo(5, "<=", FunctionType.LessOrEqual,
                ResultTypeEnum.Logical,
                "OpLE",
                "<="),
            new FunctionInfo(4, "<>", FunctionType.NotEqual,
                ResultTypeEnum.Logical,
                "OpNE",
                "<>"),
            new FunctionInfo(5, ">", FunctionType.Greater,
                ResultTypeEnum.Logical,
                "OpG",
                ">"),
            new FunctionInfo(5, "<", FunctionType.Less,
                ResultTypeEnum.Logical,
                "OpL",
                "<"),
            new FunctionInfo(4, "=", FunctionType.Equal,
                ResultTypeEnum.Logical,
                "OpE",
                "="),
            new FunctionInfo(3, "AND", FunctionType.And,
                ResultTypeEnum.Logical,
                "OpAnd",
                "AND"),
            new FunctionInfo(2, "XOR", FunctionType.Xor,
                ResultTypeEnum.Logical,
                "OpXor",
                "XOR"),
            new FunctionInfo(1, "OR", FunctionType.Or,
                ResultTypeEnum.Logical,
                "OpOr",
                "OR"),
             new FunctionInfo(3, "bw_AND", FunctionType.BwAnd,
                ResultTypeEnum.Any,
                "OpBwAnd",
                "bw_AND"),
           new FunctionInfo(1, "bw_OR", FunctionType.BwOr,
                ResultTypeEnum.Any,
                "OpBwOr",
                "bw_OR"),
           new FunctionInfo(2, "bw_XOR", FunctionType.BwXor,
                ResultTypeEnum.Any,
                "OpBwXor",
                "bw_XOR")
        };

        /// <summary>
        /// Built-in function entries. An entry's Name is what GetFunctionByName matches. Several
        /// entries can share a type: "CompareText" and "TextCompare" both use
        /// FunctionType.CompareText, and GetFunction returns the first of them. Within a prototype,
        /// a '*' marks parameters and '=x' shows a default. The IsRetentive flag decides membership
        /// of the Retentive category.
        /// </summary>
        public static FunctionInfo[] Functions = {
            // text, num param (min, max), type, result type, desc
            new FunctionInfo("Mod", 2, 2, FunctionType.Mod,
                ResultTypeEnum.Any,
                "FuncMod",
                "Mod('Expression1','Expression2')",
                FunctionFlags.IsBase),
            new FunctionInfo("Min2", 2, 1000, FunctionType.Min2,
                ResultTypeEnum.Any,
                "FuncMin2",
                "Min2('Expression1', 'Expression2', ...)",
                FunctionFlags.IsBase),
            new FunctionInfo("Max2", 2, 1000, FunctionType.Max2,
                ResultTypeEnum.Any,
                "FuncMax2",
                "Max2('Expression1', 'Expression2', ...)",
                FunctionFlags.IsBase),
            new FunctionInfo("Min", 1, 2, FunctionType.Min,
                ResultTypeEnum.Any,
                "FuncMin",
                "Min('Expression', 'Reset=0')",
                FunctionFlags.IsBase | FunctionFlags.IsRetentive),
            new FunctionInfo("Max", 1, 2, FunctionType.Max,
                ResultTypeEnum.Any,
                "FuncMax",
                "Max('Expression', 'Reset=0')",
                FunctionFlags.IsBase | FunctionFlags.IsRetentive),
            new FunctionInfo("Pow", 2, 2, FunctionType.Pow,
                ResultTypeEnum.Any,
                "FuncPow",
                "Pow('Expression1', 'Expression2')",
                FunctionFlags.IsBase),
            new FunctionInfo("Abs", 1, 1, FunctionType.Abs,
                ResultTypeEnum.Any,
                "FuncAbs",
                "Abs('Expression')",
                FunctionFlags.IsBase),
            new FunctionInfo("Sin", 1, 1, FunctionType.Sin,
                ResultTypeEnum.Any,
                "FuncSin",
                "Sin('Expression')",
                FunctionFlags.IsBase),
            new FunctionInfo("Cos", 1, 1, FunctionType.Cos,
                ResultTypeEnum.Any,
                "FuncCos",
                "Cos('Expression')",
                FunctionFlags.IsBase),
            new FunctionInfo("Tan", 1, 1, FunctionType.Tan,
                ResultTypeEnum.Any,
                "FuncTan",
                "Tan('Expression')",
                FunctionFlags.IsBase),
            new FunctionInfo("Asin", 1, 1, FunctionType.ASin,
                ResultTypeEnum.Any,
                "FuncAsin",
                "Asin('Expression')",
                FunctionFlags.IsBase),
            new FunctionInfo("Acos", 1, 1, FunctionType.ACos,
                ResultTypeEnum.Any,
                "FuncAcos",
                "Acos('Expression')",
                FunctionFlags.IsBase),
            new FunctionInfo("Atan", 1, 1, FunctionType.ATan,
                ResultTypeEnum.Any,
                "FuncAtan",
                "Atan('Expression')",
                FunctionFlags.IsBase),
            new FunctionInfo("Sqrt", 1, 1, FunctionType.Sqrt,
                ResultTypeEnum.Any,
                "FuncSqrt",
                "Sqrt('Expression')",
                FunctionFlags.IsBase),
            new FunctionInfo("Log10", 1, 1, FunctionType.Log10,
                ResultTypeEnum.Any,
                "FuncLog10",
                "Log10('Expression')",
                FunctionFlags.IsBase),
            new FunctionInfo("Log", 1, 1, FunctionType.Log,
                ResultTypeEnum.Any,
                "FuncLog",
                "Log('Expression')",
                FunctionFlags.IsBase),
            new FunctionInfo("Exp", 1, 1, FunctionType.Exp,
                ResultTypeEnum.Any,
                "FuncExp",
                "Exp('Expression')",
                FunctionFlags.IsBase),
            new FunctionInfo("Sign", 1, 1, FunctionType.Sign,
                ResultTypeEnum.Any,
                "FuncSign",
                "Sign('Expression')",
                FunctionFlags.IsBase),
            new FunctionInfo("Not", 1, 1, FunctionType.Not,
                ResultTypeEnum.Logical,
                "FuncNot",
                "Not('Expression')",
                FunctionFlags.IsBase),
            new FunctionInfo("Pi", 0, 0, FunctionType.Pi,
                ResultTypeEnum.Any,
                "FuncPi",
                "Pi()",
                FunctionFlags.IsBase),
            new FunctionInfo("T", 0, 0, FunctionType.T,
                ResultTypeEnum.Any,
                "FuncT",
                "T()",
                FunctionFlags.None),
            new FunctionInfo("GetIntBit", 2, 2, FunctionType.GetIntBit,
                ResultTypeEnum.Logical,
                "FuncGetIntBit",
                "GetIntBit('Expression', 'BitNo')",
                FunctionFlags.IsBase),
            new FunctionInfo("GetFloatBit", 2, 2, FunctionType.GetFloatBit,
                ResultTypeEnum.Logical,
                "FuncGetFloatBit",
                "GetFloatBit('Expression', 'BitNo')",
                FunctionFlags.IsBase),
            new FunctionInfo("Diff", 1, 1, FunctionType.Diff,
                ResultTypeEnum.Any,
                "FuncDiff",
                "Diff('Expression')",
                FunctionFlags.IsBase),
            new FunctionInfo("PulseFreq", 1, 3, FunctionType.PulseFreq,
                ResultTypeEnum.Any,
                "FuncPulseFreq",
                "PulseFreq('Expression', 'Omega*=0', 'EdgeType*=2')",
                FunctionFlags.IsBase),
            new FunctionInfo("Int", 1, 2, FunctionType.Int,
                ResultTypeEnum.Any,
                "FuncInt",
                "Int('Expression', 'Reset=0')",
                FunctionFlags.IsRetentive),
            new FunctionInfo("LP", 2, 3, FunctionType.LP,
                ResultTypeEnum.Any,
                "FuncLP",
                "LP('Expression', 'Omega*', 'Reset=0')",
                FunctionFlags.IsBase),
            new FunctionInfo("Count", 4, 5, FunctionType.Count,
                ResultTypeEnum.Any,
                "FuncCount",
                "Count('Expression', 'Level*', 'Hysteresis*', 'EdgeType*', 'Reset=0')",
                FunctionFlags.IsBase | FunctionFlags.IsRetentive),
            new FunctionInfo("LimitAlarm", 4, 5, FunctionType.LimitAlarm,
                ResultTypeEnum.Logical,
                "FuncLimitAlarm",
                "LimitAlarm('Expression', 'Limit', 'DeadBand', 'Time', 'Reset=0')",
                FunctionFlags.None),
            new FunctionInfo("WindowAlarm", 6, 7, FunctionType.WindowAlarm,
                ResultTypeEnum.Logical,
                "FuncWindowAlarm",
                "WindowAlarm('Expression', 'Limit1', 'DeadBand1', 'Limit2', 'DeadBand2', 'Time','Reset=0')",
                FunctionFlags.None),
            new FunctionInfo("True", 0, 0, FunctionType.True,
                ResultTypeEnum.Logical,
                "FuncTrue",
                "True()",
                FunctionFlags.IsBase),
            new FunctionInfo("False", 0, 0, FunctionType.False,
                ResultTypeEnum.Logical,
                "FuncFalse",
                "False()",
                FunctionFlags.IsBase),
            new FunctionInfo("If", 3, 3, FunctionType.If,
                ResultTypeEnum.Logical | ResultTypeEnum.Retransmit | ResultTypeEnum.Both,
                "FuncIf",
                "If('Condition', 'Expression1', 'Expression2')",
                FunctionFlags.IsBase),
            new FunctionInfo("DWORD", 2, 2, FunctionType.DWORD,
                ResultTypeEnum.Any,
                "FuncDWORD",
                "DWORD('Low', 'High')",
                FunctionFlags.IsBase),
            new FunctionInfo("MaxInTime", 2, 3, FunctionType.MaxInTime,
                ResultTypeEnum.Any,
                "FuncMaxInTime",
                 "MaxInTime('Expression', 'Interval', 'Reset=0')",
                 FunctionFlags.IsBase),
            new FunctionInfo("MMax", 2, 4, FunctionType.MMax,
                ResultTypeEnum.Any,
                "FuncMMax",
                 "MMax('Expression', 'WindowInterval', 'UpdateInterval=timebase', 'Reset=0')",
                 FunctionFlags.IsBase),
            new FunctionInfo("MinInTime", 2, 3, FunctionType.MinInTime,
                ResultTypeEnum.Any,
                "FuncMinInTime",
                 "MinInTime('Expression', 'Interval', 'Reset=0')",
                 FunctionFlags.IsBase),
            new FunctionInfo("MMin", 2, 4, FunctionType.MMin,
                ResultTypeEnum.Any,
                "FuncMMin",
                 "MMin('Expression', 'WindowInterval', 'UpdateInterval=timebase', 'Reset=0')",
                 FunctionFlags.IsBase),
            new FunctionInfo("AvgInTime", 2, 3, FunctionType.AvgInTime,
                ResultTypeEnum.Any,
                "FuncAvgInTime",
                 "AvgInTime('Expression', 'Interval', 'Reset=0')",
                 FunctionFlags.IsBase),
            new FunctionInfo("StdDevInTime", 2, 3, FunctionType.StddevInTime,
                ResultTypeEnum.Any,
                "FuncStddevInTime",
                 "StdDevInTime('Expression', 'Interval', 'Reset=0')",
                 FunctionFlags.IsBase),
            new FunctionInfo("MAvg", 2, 4, FunctionType.MAvg,
                ResultTypeEnum.Any,
                "FuncMAvg",
                 "MAvg('Expression', 'WindowInterval', 'UpdateInterval=timebase', 'Reset=0')",
                 FunctionFlags.IsBase),
            new FunctionInfo("OneShot", 1, 1, FunctionType.OneShot,
                ResultTypeEnum.Logical,
                "FuncOneShot",
                 "OneShot('Expression')",
                 FunctionFlags.None),
            new FunctionInfo("SetReset", 2, 3, FunctionType.SetReset,
                ResultTypeEnum.Logical,
                "FuncSetReset",
                 "SetReset('Set', 'Reset', 'SetDominant*=1')",
                 FunctionFlags.IsBase | FunctionFlags.IsRetentive),
            new FunctionInfo("Delay", 2, 2, FunctionType.Delay,
                ResultTypeEnum.Retransmit,
                "FuncDelay",
                 "Delay('Expression', 'NumberSamples*')",
                FunctionFlags.IsBase),
            new FunctionInfo("VarDelay", 2, 3, FunctionType.VarDelay,
                ResultTypeEnum.Retransmit,
                "FuncVarDelay",
                 "VarDelay('Expression', 'Delay', 'MaxDelay*=30')",
                FunctionFlags.IsBase),
            new FunctionInfo("Truncate", 1, 1, FunctionType.Truncate,
                ResultTypeEnum.Any,
                "FuncTruncate",
                 "Truncate('Expression')",
                FunctionFlags.IsBase),
            new FunctionInfo("SampleAndHold", 2, 4, FunctionType.Hold,
                ResultTypeEnum.Retransmit,
                "FuncHold",
                 "SampleAndHold('Expression', 'Sample', 'Initial=0', 'Reset=0')",
                 FunctionFlags.IsBase | FunctionFlags.IsRetentive),
            new FunctionInfo("ElapsedTime", 2, 2,
                FunctionType.ElapsedTime,
                ResultTypeEnum.Any,
                "FuncElapsedTime",
                "ElapsedTime('Start', 'Stop')",
                FunctionFlags.None),
            new FunctionInfo("ExtendPulse", 2, 2, FunctionType.ExtendPulse,
                ResultTypeEnum.Logical,
                "FuncExtendPulse",
                 "ExtendPulse('Input', 'Time*')",
                 FunctionFlags.None),
            new FunctionInfo("TriggerEdge", 4, 4, FunctionType.TriggerEdge,
                ResultTypeEnum.Logical,
                "FuncTriggerEdge",
                 "TriggerEdge('Expression', 'Level*', 'EdgeType*', 'DeadTime*')",
                 FunctionFlags.None),
            new FunctionInfo("TriggerLevel", 4, 4, FunctionType.TriggerLevel,
                ResultTypeEnum.Logical,
                "FuncTriggerLevel",
                 "TriggerLevel('Expression', 'Level*', 'LevelType*', 'DeadTime*')",
                 FunctionFlags.None),
            new FunctionInfo("TriggerConstant", 4, 4, FunctionType.TriggerConstant,
                ResultTypeEnum.Logical,
                "FuncTriggerConstant",
                 "TriggerConstant('Expression', 'Level*', 'Epsilon*', 'DeadTime*')",
                 FunctionFlags.None),
            new FunctionInfo("TriggerChangeRate", 4, 4, FunctionType.TriggerChangeRate,
                ResultTypeEnum.Logical,
                "FuncTriggerChangeRate",
                 "TriggerChangeRate('Expression', 'DeltaY*', 'DeltaT*', 'DeadTime*')",
                 FunctionFlags.IsBase),
            new FunctionInfo("Eff", 2, 2, FunctionType.Eff,
                ResultTypeEnum.Any,
                "FuncEff",
                 "Eff('Expression', 'Frequency')",
                 FunctionFlags.IsBase),
            new FunctionInfo("SkewnessInTime", 2, 3, FunctionType.SkewnessInTime,
                ResultTypeEnum.Any,
                "FuncSkewnessInTime",
                 "SkewnessInTime('Expression', 'Interval', 'Reset=0')",
                 FunctionFlags.IsBase),
            new FunctionInfo("KurtosisInTime", 2, 3, FunctionType.KurtosisInTime,
                ResultTypeEnum.Any,
                "FuncKurtosisInTime",
                 "KurtosisInTime('Expression', 'Interval', 'Reset=0')",
                 FunctionFlags.IsBase),
            new FunctionInfo("MSkewness", 2, 4, FunctionType.MSkewness,
                ResultTypeEnum.Any,
                "FuncMSkewness",
                 "MSkewness('Expression', 'WindowInterval', 'UpdateInterval=timebase', 'Reset=0')",
                 FunctionFlags.IsBase),
            new FunctionInfo("MKurtosis", 2, 4, FunctionType.MKurtosis,
                ResultTypeEnum.Any,
                "FuncMKurtosis",
                 "MKurtosis('Expression', 'WindowInterval', 'UpdateInterval=timebase', 'Reset=0')",
                 FunctionFlags.IsBase),
            new FunctionInfo("Round", 1, 1, FunctionType.Round,
                ResultTypeEnum.Any,
                "FuncRound",
                "Round('Expression')",
                FunctionFlags.IsBase),
            new FunctionInfo("Ceiling", 1, 1, FunctionType.Ceiling,
                ResultTypeEnum.Any,
                "FuncCeiling",
                "Ceiling('Expression')",
                FunctionFlags.IsBase),
            new FunctionInfo("Floor", 1, 1, FunctionType.Floor,
                ResultTypeEnum.Any,
                "FuncFloor",
                "Floor('Expression')",
                FunctionFlags.IsBase),
            new FunctionInfo("CompareText", 2, 3, FunctionType.CompareText,
                ResultTypeEnum.Any,
                "FuncCompareText",
                "CompareText('Text1', 'Text2', 'CaseSensitive*=1')",
                FunctionFlags.IsBase),
            new FunctionInfo("TextCompare", 2, 3, FunctionType.CompareText,
                ResultTypeEnum.Any,
                "FuncTextCompare",
                "TextCompare('Text1', 'Text2', 'CaseSensitive*=1')",
                FunctionFlags.IsBase),
            new FunctionInfo("GenerateSignal", 1, 4, FunctionType.GenerateSignal,
                ResultTypeEnum.Any,
                "FuncGenerateSignal",
                "GenerateSignal('Type', 'Amplitude=10', 'T1=1', 'T2=1')",
                FunctionFlags.None),
            new FunctionInfo("PerformanceCounter", 3, 3, FunctionType.PerformanceCounter,
                ResultTypeEnum.Any,
                "FuncPerformanceCounter",
                "PerformanceCounter(\"'Category*'\", \"'CounterName*'\", \"'InstanceName*'\")",
                FunctionFlags.None),

            new FunctionInfo("TON", 2, 2, FunctionType.Ton,
                ResultTypeEnum.Logical,
                "FuncTon",
                 "TON('IN', 'PT*')",
                 FunctionFlags.None),
            new FunctionInfo("TOF", 2, 2, FunctionType.Tof,
                ResultTypeEnum.Logical,
                "FuncTof",
                 "TOF('IN', 'PT*')",
                 FunctionFlags.None),
            new FunctionInfo("TP", 2, 2, FunctionType.Tp,
                ResultTypeEnum.Logical,
                "FuncTp",
                 "TP('IN', 'PT*')",
                 FunctionFlags.None),

            new FunctionInfo("FindText", 2, 4, FunctionType.FindText,
                ResultTypeEnum.Any,
                "FuncFindText",
                "FindText('Text1', 'Text2', 'CaseSensitive*=1', 'N=1')",
                FunctionFlags.IsBase),

            new FunctionInfo("Ping", 2, 4, FunctionType.Ping,
                ResultTypeEnum.Any,
                "FuncPing",
                "Ping(\"'Address'\", 'Trigger', 'Timeout=5', 'Size=32')",
                FunctionFlags.IsBase),
            
            new FunctionInfo("Avg", 1, 2, FunctionType.Avg,
                ResultTypeEnum.Any,
                "FuncAvg",
                "Avg('Expression', 'Reset=0')",
                FunctionFlags.IsBase | FunctionFlags.IsRetentive),

            new FunctionInfo("R_TRIG", 1, 1, FunctionType.RisingEdge,
                ResultTypeEnum.Logical,
                "FuncRisingEdge",
                "R_TRIG('Expression')",
                FunctionFlags.None),
            new FunctionInfo("F_TRIG", 1, 1, FunctionType.FallingEdge,
                ResultTypeEnum.Logical,
                "FuncFallingEdge",
                "F_TRIG('Expression')",
                FunctionFlags.None),

            new FunctionInfo("Add", 2, 3, FunctionType.Sum,
                ResultTypeEnum.Any,
                "FuncSum",
                "Add('Expression', 'Enable', 'Reset=0')",
                FunctionFlags.IsBase | FunctionFlags.IsRetentive),
            new FunctionInfo("CountUpDown", 3, 6, FunctionType.CountUpDown,
                ResultTypeEnum.Any,
                "FuncCountUpDown",
                "CountUpDown('Up', 'Down', 'Reset', 'UpperLimit=none', 'LowerLimit=none', 'ResetOnLimit=0')",
                FunctionFlags.IsBase | FunctionFlags.IsRetentive),
            new FunctionInfo("Toggle", 1, 2, FunctionType.Toggle,
                ResultTypeEnum.Logical,
                "FuncToggle",
                "Toggle('Trigger', 'Initial=0')",
                FunctionFlags.IsBase | FunctionFlags.IsRetentive),

            new FunctionInfo("ConcatText", 2, 1000, FunctionType.ConcatText,
                ResultTypeEnum.Text,
                "FuncConcatText",
                "ConcatText('Text1', 'Text2', ...)",
                FunctionFlags.IsBase),
            new FunctionInfo("TrimText", 1, 2, FunctionType.TrimText,
                ResultTypeEnum.Text,
                "FuncTrimText",
                "TrimText('Text', 'TrimOption=0')",
                FunctionFlags.IsBase),
            new FunctionInfo("ReplaceText", 3, 3, FunctionType.ReplaceText,
                ResultTypeEnum.Text,
                "FuncReplaceText",
                "ReplaceText('Text', 'SearchText', 'ReplaceText')",
                FunctionFlags.IsBase),
            new FunctionInfo("MidText", 2, 3, FunctionType.MidText,
                ResultTypeEnum.Text,
                "FuncMidText",
                "MidText('Text', 'StartPos', 'Length=100000')",
                FunctionFlags.IsBase),
            new FunctionInfo("DeleteText", 2, 3, FunctionType.DeleteText,
                ResultTypeEnum.Text,
                "FuncDeleteText",
                "DeleteText('Text', 'StartPos', 'Length=100000')",
                FunctionFlags.IsBase),
            new FunctionInfo("InsertText", 3, 3, FunctionType.InsertText,
                ResultTypeEnum.Text,
                "FuncInsertText",
                "InsertText('Text1', 'Text2', 'Pos')",
                FunctionFlags.IsBase),
            new FunctionInfo("TextLength", 1, 1, FunctionType.TextLength,
                ResultTypeEnum.Any,
                "FuncTextLength",
                "TextLength('Text')",
                FunctionFlags.IsBase),

            new FunctionInfo("ConvertToText", 1, 6, FunctionType.ConvertToText,
                ResultTypeEnum.Text,
                "FuncConvertToText",
                "ConvertToText('Expression', 'IntegerDigits*=1', 'FractionalDigits*=-6', 'PlusSign*=2', 'DecimalSeparator*=0', 'Base*=10')",
                FunctionFlags.IsBase),
            new FunctionInfo("ConvertFromText", 1, 6, FunctionType.ConvertFromText,
                ResultTypeEnum.Any,
                "FuncConvertFromText",
                "ConvertFromText('Expression', 'DecimalSeparator*=0', 'Begin=0', 'End=-1 (end of text)', 'Base*=10', 'Bitsize*=32')",
                FunctionFlags.IsBase),
            new FunctionInfo("CharValue", 1, 2, FunctionType.CharValue,
                ResultTypeEnum.Any,
                "FuncCharValue",
                "CharValue('Text', 'CharNumber=0')",
                FunctionFlags.IsBase),
            new FunctionInfo("CountText", 1, 3, FunctionType.CountText,
                ResultTypeEnum.Any,
                "FuncCountText",
                "CountText('Text', 'CountOnlyDifferent*=0', 'Reset=0')",
                FunctionFlags.IsRetentive),
            new FunctionInfo("Switch", 4, 202, FunctionType.Switch,
                ResultTypeEnum.Both,
                "FuncSwitch",
                "Switch('Selector', 'Case1', 'Value1', 'Case2', 'Value2', ..., 'Default')",
                FunctionFlags.IsBase),
            new FunctionInfo("SampleOnce", 2, 2, FunctionType.Once,
                ResultTypeEnum.Retransmit,
                "FuncOnce",
                "SampleOnce('Expression', 'Sample')",
                FunctionFlags.None),
            new FunctionInfo("GenerateText", 1, 1, FunctionType.GenerateText,
                ResultTypeEnum.Text,
                "FuncGenerateText",
                "GenerateText('Text*')",
                FunctionFlags.None),
            new FunctionInfo("MStdDev", 2, 4, FunctionType.MStddev,
                ResultTypeEnum.Any,
                "FuncMStddev",
                 "MStdDev('Expression', 'WindowInterval', 'UpdateInterval=timebase', 'Reset=0')",
                 FunctionFlags.IsBase),
            new FunctionInfo("MMedian", 2, 4, FunctionType.MMedian,
                ResultTypeEnum.Any,
                "FuncMMedian",
                 "MMedian('Expression', 'WindowInterval', 'UpdateInterval=timebase', 'Reset=0')",
                 FunctionFlags.IsBase),
            new FunctionInfo("MedianInTime", 2, 3, FunctionType.MedianInTime,
                ResultTypeEnum.Any,
                "FuncMedianInTime",
                 "MedianInTime('Expression', 'Interval', 'Reset=0')",
                 FunctionFlags.IsBase),
            new FunctionInfo("StdDev", 1, 2, FunctionType.Stddev,
                ResultTypeEnum.Any,
                "FuncStddev",
                "StdDev('Expression', 'Reset=0')",
                FunctionFlags.IsBase | FunctionFlags.IsRetentive),
            new FunctionInfo("StdDev2", 2, 1000, FunctionType.Stddev2,
                ResultTypeEnum.Any,
                "FuncStddev2",
                "StdDev2('Expression1', 'Expression2', ...)",
                FunctionFlags.IsBase),
            new FunctionInfo("Avg2", 2, 1000, FunctionType.Avg2,
                ResultTypeEnum.Any,
                "FuncAvg2",
                "Avg2('Expression1', 'Expression2', ...)",
                FunctionFlags.IsBase),
            new FunctionInfo("Median2", 2, 1000, FunctionType.Median2,
                ResultTypeEnum.Any,
                "FuncMedian2",
                "Median2('Expression1', 'Expression2', ...)",
                FunctionFlags.IsBase),
            new FunctionInfo("MAvgOnTrigger", 3, 4, FunctionType.MAvgOnTrigger,
                ResultTypeEnum.Any,
                "FuncMAvgOnTrigger",
                "MAvgOnTrigger('Expression', 'Trigger', 'NumberOfValues*', 'Reset=0')",
                FunctionFlags.IsBase),
            new FunctionInfo("GetSignalMetadata", 2, 2, FunctionType.GetSignalMetadata,
                ResultTypeEnum.Text,
                "FuncGetSignalMetadata",
                "GetSignalMetadata('Signal*', 'InfoType*')",
                FunctionFlags.IsBase),
            new FunctionInfo("PeakToPeak", 1, 2, FunctionType.PeakToPeak,
                ResultTypeEnum.Any,
                "FuncPeakToPeak",
                "PeakToPeak('Expression', 'Reset=0')",
                FunctionFlags.IsBase),
            new FunctionInfo("CrestFInTime", 2, 3, FunctionType.CrestFactorInTime,
                ResultTypeEnum.Any,
                "FuncCrestFInTime",
                "CrestFInTime('Expression', 'Interval', 'Reset=0')",
                FunctionFlags.IsBase),
            new FunctionInfo("EffInTime", 2, 3, FunctionType.EffInTime,
                ResultTypeEnum.Any,
                "FuncEffInTime",
                "EffInTime('Expression', 'Interval', 'Reset=0')",
                FunctionFlags.IsBase),
             new FunctionInfo("bw_NOT", 1, 1, FunctionType.BwNot,
                ResultTypeEnum.Any,
                "OpBwNot",
                "bw_NOT('Expression')",
                FunctionFlags.IsBase),
            new FunctionInfo("ReplaceNonPrintableChars", 1, 2, FunctionType.ReplaceNonPrintableChars,
                ResultTypeEnum.Text,
                "FuncReplaceNonPrintableChars",
                "ReplaceNonPrintableChars('Text', 'ReplaceText=\"\"')",
                FunctionFlags.IsBase),
           new FunctionInfo("LastChangeOf", 1, 1000, FunctionType.LastChangeOf,
                ResultTypeEnum.Retransmit,
                "FuncLastChangeOf",
                "LastChangeOf('Expression1', 'Expression2', ...)",
                FunctionFlags.IsBase | FunctionFlags.IsRetentive),
           new FunctionInfo("MMinDynamic", 3, 3, FunctionType.MMinDynamic,
                ResultTypeEnum.Any,
                "FuncMMinDynamic",
                "MMinDynamic('Expression', 'WindowInterval', 'MaxWindowInterval*')",
                FunctionFlags.IsBase),
           new FunctionInfo("MMaxDynamic", 3, 3, FunctionType.MMaxDynamic,
                ResultTypeEnum.Any,
                "FuncMMaxDynamic",
                "MMaxDynamic('Expression', 'WindowInterval', 'MaxWindowInterval*')",
                FunctionFlags.IsBase),
            new FunctionInfo("CharsToText", 2, 1000, FunctionType.CharsToText,
                ResultTypeEnum.Text,
                "FuncCharsToText",
                "CharsToText('Encoding*', 'Value1', 'Value2', ...)",
                FunctionFlags.IsBase),
        };


        /// <summary>
        /// Case-insensitive lookup by name. It searches Functions first, then Operators, then each
        /// plugin in key order, and the first match wins. A built-in therefore hides a plugin
        /// function with the same name. Example: "add" finds the FunctionType.Sum entry named
        /// "Add", not the "+" operator. Returns null when nothing matches.
        /// </summary>
        public static PluginFunctionInfo GetFunctionByName(string name)
        {
            // string.Compare with ignoreCase true compares using the current culture. A
            // FunctionInfo is returned as a PluginFunctionInfo here.
            PluginFunctionInfo fi = Functions.FirstOrDefault(f => string.Compare(f.Name, name, true) == 0);
            if (fi != null)
                return fi;

            fi = Operators.FirstOrDefault(f => string.Compare(f.Name, name, true) == 0);
            if (fi != null)
                return fi;

            // Plugins are scanned in the SortedList key order, so when two plugins share a
            // function name the plugin whose key sorts first wins.
            foreach (PluginInfo plugin in PluginFunctions.Values)
            {
                fi = plugin.Functions.FirstOrDefault(f => string.Compare(f.Name, name, true) == 0);
                if (fi != null)
                    return fi;
            }

            return null;
        }

        /// <summary>
        /// Linear scan of Operators that returns the first entry with the given type, or null.
        /// Types that exist only in Functions, such as BwNot, return null here.
        /// </summary>
        public static FunctionInfo GetOperator(FunctionType ft)
        {
            FunctionInfo result = null;
            for (int i = 0; i < Operators.Length; i++)
            {
                if (Operators[i].type == ft)
                {
                    result = Operators[i];
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the first Functions entry with the given type, or null. Operator types such as
        /// Add resolve only through GetOperator.
        /// </summary>
        public static FunctionInfo GetFunction(FunctionType ft)
        {
            return Functions.FirstOrDefault(x => x.type == ft);
        }


        /// <summary>
        /// Maps plugin keys, cast as strings in PopulateTree, to PluginInfo values. It starts
        /// empty, so the tree and name lookups show only built-ins until UpdatePluginFunctions
        /// assigns a list.
        /// </summary>
        public static SortedList PluginFunctions { get; private set; } = new SortedList();

        /// <summary>
        /// A public static field that any code can reassign. It starts as a DummyPluginManager
        /// instance.
        /// </summary>
        public static IPluginManager PluginManager = new DummyPluginManager();

        /// <summary>
        /// Orders function entries by Name using culture-sensitive CompareTo. A null entry or a
        /// null Name throws, so the lists it sorts must contain no nulls.
        /// </summary>
        private class FunctionComparer : IComparer<PluginFunctionInfo>
        {
            public int Compare(PluginFunctionInfo fi1, PluginFunctionInfo fi2)
            {
                return fi1.Name.CompareTo(fi2.Name);
            }
        }

        /// <summary>
        /// Orders tree nodes by Text with culture-sensitive CompareTo. Equal texts end up adjacent,
        /// which the duplicate removal relies on.
        /// </summary>
        private class TreeNodeComparer : IComparer<TreeNode>
        {
            public int Compare(TreeNode x, TreeNode y)
            {
                return x.Text.CompareTo(y.Text);
            }
        }

    }

}
