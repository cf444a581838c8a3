/*
 * Builds and maintains the node hierarchy of a signal tree from an I/O configuration, in one of
 * three layouts: modules with their connectors and signals, group folders derived from
 * backslash-separated group names, or a flat signal list. Property setters store filter settings
 * and, unless suspended between BeginStateChange and EndStateChange, call Fill. Fill clears the
 * collection, turns the filter flags into show fields, builds nodes through the Create*Node
 * helpers and finally hides branches that have no visible content. Every node with a key is
 * registered in nodeKeys, so signal and vector nodes can be looked up after a fill. Check-box
 * helpers keep parent check states consistent with their children, and the search, drag and
 * checked-id helpers walk the built tree to report the keys of matching nodes.
 */
using Crownwood.DotNetMagic.Controls;
using qualelia;
using qualelia.Client.Data;
using qualelia.IoConfiguration;
using qualelia.Utility;
using cytaRio.QuadaRo.Properties;
using cytaRio.Shared.Inspectra;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using CheckState = Crownwood.DotNetMagic.Controls.CheckState;

namespace cytaRio.QuadaRo.Controls.Tree
{
   /// <summary>
   /// This class creates and handles nodes that are shown in the Signal tree.
   /// You can specify a control to hold the signal tree nodes, and then control
   /// which signals to show and how. Filters can be used to make subgroups, and
   /// get a selection.
   /// </summary>
   public class SignalTreeNodes
   {

      /// <summary>
      /// Builds without a target collection; until Nodes is set, Fill returns at once and nothing
      /// is built.
      /// </summary>
      public SignalTreeNodes(int imgIndexOffset) : this(null, imgIndexOffset)
      {
      }

      /// <summary>
      /// Uses an image offset of zero, so node image indices match the signal, module and group
      /// ImageIndex values directly.
      /// </summary>
      public SignalTreeNodes(NodeCollection coll) : this(coll, 0)
      {
      }

      public SignalTreeNodes(NodeCollection coll, int imgIndexOffset)
      {
         allNodes = coll;
         this.imgIndexOffset = imgIndexOffset;
         // Vector sub-signal nodes are hidden by default, and ExpandVectors stays false, so
         // vectors get no sub nodes at all until it is set.
         ShowVectorSubNodes = false;
         // A null id filter means no filtering: IsSignalAllowedInternal and
         // IsVectorAllowedInternal then accept every non-null item.
         signalIdFilter = null;
      }

      /// <summary>
      /// The node collection that should be filled with the Signal tree contents.
      /// Set this to Null to disable the filling of the collection.
      /// </summary>
      public NodeCollection Nodes
      {
         get { return allNodes; }
         // Assigning a collection does not trigger Fill; the caller must fill explicitly or change
         // another property that refills.
         set { allNodes = value; }
      }

      /// <summary>
      /// The I/O Configuration to represent in the tree.
      /// </summary>
      public CIoConfig Config
      {
         get { return config; }
         set
         {
            // Reassigning the same configuration instance is ignored, so an in-place change to the
            // current config needs an explicit Fill call.
            if (config == value)
               return;
            config = value;
            if (doSetActions)
               Fill(Mode);
         }
      }

      public List<PlaceholderDefinition> Placeholders
      {
         get { return placeholders; }
         set
         {
            // Placeholders only appear when the filter has the Placeholders flag and the list
            // holds at least one entry.
            if (placeholders == value)
               return;
            placeholders = value;
            if (doSetActions)
               Fill(Mode);
         }
      }

      /// <summary>
      /// The display mode for the Signal tree:
      /// - Modules
      /// - Groups
      /// - Signals
      /// </summary>
      public SignalTreeMode Mode
      {
         get { return mode; }
         set
         {
            if (value == mode)
               return;
            // Any value other than Groups or Signals is coerced to Modules, so mode always holds
            // one of the three layouts Fill handles.
            if (value == SignalTreeMode.Groups || value == SignalTreeMode.Signals)
               mode = value;
            else
               mode = SignalTreeMode.Modules;
            if (doSetActions)
            {
               Fill(mode);
               // Fill creates fresh nodes, so checkbox visibility is reapplied after the layout
               // change; of the setters that refill, only this one does so.
               UpdateCheckBoxes(allNodes);
            }
         }
      }

      /// <summary>
      /// Filter to show only some signal types. Set to Default for normal
      /// behaviour.
      /// </summary>
      public SignalTreeFilter Filter
      {
         get { return filter; }
         set
         {
            if (filter == value)
               return;
            filter = value;
            // Keeps the SpecialNodes flag set while special nodes exist, so assigning a filter
            // without it does not drop them. For example, with one special node, assigning Analog
            // stores Analog | SpecialNodes.
            if (specialNodes.Count > 0)
               filter |= SignalTreeFilter.SpecialNodes;
            if (doSetActions)
               Fill(Mode);
         }
      }

      /// <summary>
      /// Option to exclude a module from the tree. This can be used to prevent a user
      /// to play with a special module.
      /// </summary>
      public int BlockedModuleNr
      {
         get { return blockedModNr; }
         set
         {
            if (blockedModNr == value)
               return;
            // IsModuleAllowedInternal rejects the module whose ModuleNr equals this value; the
            // default is -1.
            blockedModNr = value;
            if (doSetActions)
               Fill(Mode);
         }
      }

      /// <summary>
      /// Option to exclude a module type from the tree. This can be used to prevent a user
      /// to play with a special module.
      /// </summary>
      public int BlockedModuleType
      {
         get { return blockedModType; }
         set
         {
            if (blockedModType == value)
               return;
            // Only values of zero or more are applied by IsModuleAllowedInternal, so a negative
            // value disables the type block. A non-negative value also makes Groups mode check the
            // module of each signal.
            blockedModType = value;
            if (doSetActions)
               Fill(Mode);
         }
      }

      /// <summary>
      /// A filter delegate to force additional checks on each module. Should check the ModuleType and ModuleNr e.g.
      /// </summary>
      public Func<CModule, bool> IsModuleAllowed
      {
         get { return isModuleAllowed; }
         set
         {
            if (isModuleAllowed == value)
               return;
            // Changing this delegate does not refill the tree; the new delegate takes effect on
            // the next Fill.
            isModuleAllowed = value;
         }
      }

      /// <summary>
      /// A filter delegate to force additional checks on each signal. Should check the ModuleType and ModuleNr 
      /// and SignalLmit e.g.
      /// </summary>
      public Func<CSignal, bool> IsSignalAllowed
      {
         get { return isSignalAllowed; }
         set
         {
            if (isSignalAllowed == value)
               return;
            // CreateSignalNode consults this delegate before any type or validity check, so a
            // false result drops the signal everywhere, including vector sub nodes and the
            // temporarily disabled branch. Changing it does not refill.
            isSignalAllowed = value;
         }
      }

      /// <summary>
      /// If set to true, each vector node will contain all its sub signals.
      /// This makes sense when vectors are at the root level. Otherwise you
      /// might only see the vector root group nodes.
      /// </summary>
      public bool ExpandVectors { get; set; }

      /// <summary>
      /// If set to false, the sub signal nodes of each expanded vector are made
      /// invisible, so only the vector root nodes are shown in the tree.
      /// </summary>
      public bool ShowVectorSubNodes { get; set; }


      /// <summary>
      /// Holds the ids of the signals and vectors that may appear; null disables the id filter,
      /// while an empty set hides every signal and vector node. Entries must match
      /// SignalId.ToString() for signals and PdaId.CreateVectorId for vectors.
      /// </summary>
      public HashSet<string> SignalIdFilter
      {
         get { return signalIdFilter; }
         set
         {
            // There is no equality check here, so assigning even the same set refills the tree,
            // which also picks up changes made to the set in place.
            signalIdFilter = value;
            if (doSetActions)
               Fill(Mode);
         }
      }

      /// <summary>
      /// Adds the node to the given collection and records it in nodeKeys. Nodes without a key are
      /// only added; when two nodes share a key, the first one registered keeps the lookup entry,
      /// so GetSignalNode returns that one.
      /// </summary>
      private Node AddNode(Node node, NodeCollection coll)
      {
         coll.Add(node);
         if (node.Key == null)
            return node;
         if (!nodeKeys.ContainsKey(node.Key))
            nodeKeys.Add(node.Key, node);
         return node;
      }

      private Node InsertNode(Node node, int pos, NodeCollection coll)
      {
         // Same registration rule as AddNode, but places the node at pos, which
         // GetGroupParentNodes computes to keep folders ahead of signal nodes.
         coll.Insert(pos, node);
         if (node.Key == null)
            return node;
         if (!nodeKeys.ContainsKey(node.Key))
            nodeKeys.Add(node.Key, node);
         return node;
      }

      private void ClearNodes()
      {
         // nodeKeys is cleared as well, so lookups never return nodes from a previous fill; when
         // the collection is null only the key map is reset.
         allNodes?.Clear();
         nodeKeys.Clear();
      }

      protected CModule GetModule(int modNr)
      {
         // Linear scan over all modules, returning the first with a matching number or null;
         // Groups mode caches the result per module number to avoid repeating this scan for every
         // signal.
         foreach (CModule mod in config.Modules)
         {
            if (mod.ModuleNr == modNr)
               return mod;
         }
         return null;
      }

      /// <summary>
      /// Combines every module-level rule, and a module must pass all of them. showCameras and
      /// bOnlyWriteable are derived from the filter in Fill, so calls before the first fill see
      /// both as false.
      /// </summary>
      protected bool IsModuleAllowedInternal(CModule mod)
      {
         if (mod == null)
            return false;
         if (mod.ModuleNr == blockedModNr)  // module is blocked
            return false;
         if (isModuleAllowed != null && !isModuleAllowed(mod))
            return false;
         // The camera module type is excluded unless the Camera filter flag is set.
         if (!showCameras && mod.ModuleType == showCameras_modType)  // module type not allowed
            return false;
         // With OnlyWriteable, only module types listed in bOnlyWriteable_modTypes pass and every
         // other type is rejected.
         if (bOnlyWriteable && Array.IndexOf(bOnlyWriteable_modTypes, mod.ModuleType) < 0)  // module type not allowed
            return false;
         if (blockedModType >= 0 && mod.ModuleType == blockedModType)  // module type not allowed
            return false;

         return true;
      }

      /// <summary>
      /// Applies only the id filter; type, validity and delegate checks happen later in
      /// CreateSignalNode.
      /// </summary>
      private bool IsSignalAllowedInternal(CSignal signal)
      {
         if (signal == null)
            return false;
         if (!UseSignalFilter())
            return true;

         if (!signalIdFilter.Contains(signal.Id.ToString()))
            return false;

         return true;
      }

      private bool IsVectorAllowedInternal(CGroup vector)
      {
         if (vector == null)
            return false;
         if (!UseSignalFilter())
            return true;

         // Vector ids are derived from the group name the same way CreateVectorNode builds the
         // vector node key, so filter entries and node keys share one format.
         var id = PdaId.CreateVectorId(vector.Name);
         if (!signalIdFilter.Contains(id))
            return false;

         return true;
      }

      private bool UseSignalFilter()
      {
         if (signalIdFilter != null)
            return true;
         return false;
      }

      /// <summary>
      /// The display name depends on the static CSignalTreeEx.SignalNameMode setting rather than on
      /// a per-instance option.
      /// </summary>
      private static string GetSignalName(CSignal signal)
      {
         return SignalName.GetName(signal, CSignalTreeEx.SignalNameMode);
      }

      /// <summary>
      /// When the name mode shows Comment1 as the signal name, the comment slot shows the real
      /// signal name instead, so neither value is lost; if Comment1 is empty, nothing extra is
      /// shown. In any other mode Comment1 is returned unchanged.
      /// </summary>
      private static string GetSignalComment1(CSignal signal)
      {
         if (CSignalTreeEx.SignalNameMode == SignalNameMode.Comment1)  // signal name is currently mapped to Comment1
         {
            if (string.IsNullOrEmpty(signal.Comment1))  // show nothing additionally
               return string.Empty;
            else // show signal name as comment
               return signal.Name;
         }
         return signal.Comment1;
      }

      /// <summary>
      /// Mirror of GetSignalComment1 for Comment2 and the Comment2 name mode.
      /// </summary>
      private static string GetSignalComment2(CSignal signal)
      {
         if (CSignalTreeEx.SignalNameMode == SignalNameMode.Comment2)  // signal name is currently mapped to Comment2
         {
            if (string.IsNullOrEmpty(signal.Comment2))  // show nothing additionally
               return string.Empty;
            else // show signal name as comment
               return signal.Name;
         }
         return signal.Comment2;
      }

      private Node CreateSignalNode(CSignal signal)
      {
         return CreateSignalNode(signal, false);
      }

      /// <summary>
      /// Applies the signal filters in order: the caller's IsSignalAllowed delegate, then a type
      /// check, then validity. Returns null when the signal is rejected, and also when it is
      /// temporarily disabled, because such nodes go under tempDisabledNode instead of the caller's
      /// collection; callers therefore treat null as nothing to add.
      /// </summary>
      private Node CreateSignalNode(CSignal signal, bool hideCheckbox)
      {
         if (IsSignalAllowed != null && !IsSignalAllowed(signal))
            return null;
         // The type branches are exclusive and tested in this order, so a signal that is both text
         // and analog is governed only by showText. A signal matching none of the four flags
         // passes the type check.
         if (signal.IsText)
         {
            if (!showText)
               return null;
         }
         else if (signal.IsCamera)
         {
            if (!showCameras)
               return null;
         }
         else if (signal.IsAnalog)
         {
            if (!showAnalog)
               return null;
         }
         else if (signal.Digital)
         {
            if (!showDigital)
               return null;
         }
         // An invalid signal is kept only when invalid signals are shown, or when it is
         // temporarily disabled and temporarily disabled ones are shown. With only TempDisabled
         // set, an invalid temporarily disabled signal passes, while an invalid one that is not
         // temporarily disabled is dropped. Valid signals always pass this step.
         if (!signal.Valid && !(showTempDisabled && signal.TempDisabled || showInvalid))
            return null;
         // The text prefixes the id string to the display name, so an id string X and the name
         // Speed give "X: Speed".
         Node retVal = new Node(signal.Id.IdString + ": " + GetSignalName(signal), signal.ImageIndex + imgIndexOffset);
         retVal.Tag = signal;
         // This key is the string used by nodeKeys, GetSignalNode, the id filter and
         // GetCheckedSignalIds.
         retVal.Key = signal.Id.ToString();
         if (hideCheckbox)
            retVal.CheckStates = NodeCheckStates.Hidden;
         // tempDisabledNode is created at the start of each Fill, so this method may only run
         // inside Fill after that point. Valid and invalid temporarily disabled signals both end
         // up under that node.
         if (signal.TempDisabled)
         {
            AddNode(retVal, tempDisabledNode.Nodes);
            return null;
         }
         return retVal;
      }

      /// <summary>
      /// Builds a vector node keyed by its vector id. Sub signal nodes are added only with
      /// ExpandVectors, and they get hidden checkboxes, leaving the check box on the vector node.
      /// </summary>
      private Node CreateVectorNode(CGroup vector, string vectorShortName)
      {
         Node retVal = new Node(vectorShortName, vector.ImageIndex + imgIndexOffset);
         retVal.Tag = vector;
         retVal.Key = PdaId.CreateVectorId(vector.Name);
         if (!ExpandVectors)
            return retVal;

         // Each sub signal goes through CreateSignalNode, so the filter flags and the delegate can
         // drop some of them, and temporarily disabled ones move to the temporarily disabled
         // branch.
         foreach (CSignal sig in vector.Signals)    //only active signals are allowed
         {
            Node node = CreateSignalNode(sig, true);
            if (node != null)
               AddNode(node, retVal.Nodes);
         }
         // Hidden sub nodes still exist and are registered in nodeKeys, so GetSignalNode can
         // return an invisible node. UpdateNodeVisibility keeps them hidden because it does not
         // look inside vector nodes, and search and checked-id collection skip them.
         if (!ShowVectorSubNodes) // Hide the vector sub nodes
         {
            foreach (Node node in retVal.Nodes)
            {
               node.Visible = false;
            }
         }
         return retVal;
      }

      /// <summary>
      /// Scalar group nodes get no key here, so they are not registered in nodeKeys and add no id
      /// to GetCheckedSignalIds unless Fill assigns one.
      /// </summary>
      private Node CreateGroupNode(CGroup group, string groupShortName)
      {
         return new Node(groupShortName, group.ImageIndex + imgIndexOffset) { Tag = group };
      }

      /// <summary>
      /// Placeholder nodes reuse the value of InspectraExpert_modType as their image index and
      /// carry no key, so they are not in nodeKeys.
      /// </summary>
      private Node CreatePlaceholderNode(PlaceholderDefinition pd)
      {
         var img = InspectraExpert_modType;
         return new Node(pd.PlaceholderString, img + imgIndexOffset) { Tag = pd };
      }

      /// <summary>
      /// Walks or creates the folder chain for all parts but the last below nodes, and returns the
      /// collection that should receive the leaf. On the last part it sets insertIndex just after
      /// the last non-signal node, so new groups and vectors sit after existing folders but before
      /// signal nodes; with only signals, or an empty collection, insertIndex is 0. For "A\B\Leaf"
      /// it finds or creates A in the root, then B under A, and returns the children of B.
      /// </summary>
      private NodeCollection GetGroupParentNodes(NodeCollection nodes, string[] parts, int partIndex, ref int insertIndex)
      {
         if (partIndex == parts.Length - 1)  // last part is signal name: put node insert index at end of folders, but before signals
         {
            insertIndex = 0;
            for (int i = nodes.Count - 1; i >= 0; i--)
            {
               if (!(nodes[i].Tag is CSignal))
               {
                  insertIndex = i + 1;
                  break;
               }
            }
            return nodes;  // we already are at parent of signal
         }

         string sub = parts[partIndex];
         Node parent = null;
         // Only the last non-signal node is compared: if its text matches it is reused, otherwise
         // a new folder is inserted right after it. For example, with folder A last, "A\x" reuses
         // A, but if a group node named y is last, "A\x" creates a new folder A after y.
         for (int i = nodes.Count - 1; i >= 0; i--)
         {
            if (!(nodes[i].Tag is CSignal))  // not a signal -> it's a group / vector
            {
               if (nodes[i].Text == sub)
               {
                  parent = nodes[i];
                  break;
               }
               else
               {
                  parent = new Node(sub, 2 + imgIndexOffset);
                  InsertNode(parent, i + 1, nodes);
                  break;
               }
            }
         }
         // Reached only when the collection holds no non-signal node at all, so the folder is
         // simply appended.
         if (parent == null)  // folder does not exist yet
         {
            parent = new Node(sub, 2 + imgIndexOffset);
            AddNode(parent, nodes);      // no need to sort alphabetically yet (may still be vector)
         }

         // Recursion depth equals the number of folder parts; each level descends into the chosen
         // folder's children.
         return GetGroupParentNodes(parent.Nodes, parts, partIndex + 1, ref insertIndex);
      }



      private static string[] SplitGroupName(string groupName)
      {
         // A name without a backslash yields one part, so the group sits directly in the root
         // collection.
         return groupName.Split('\\');
      }
      #region Fill
      /// <summary>
      /// Clear existing nodes and re-fill the collection with new nodes
      /// </summary>
      public virtual void Fill(SignalTreeMode mode)
      {
         // Without a target collection nothing is built, and nodeKeys keeps its previous content.
         if (allNodes == null)
            return;

         ClearNodes();
         // Special nodes are the same Node instances on every fill; they are re-added after
         // clearing and come before all configuration nodes.
         if ((filter & SignalTreeFilter.SpecialNodes) == SignalTreeFilter.SpecialNodes)
         {
            foreach (Node n in specialNodes)
               AddNode(n, allNodes);
         }
         if (config == null)
         {
            // The empty-configuration node is skipped only when the filter is exactly
            // SpecialNodes. With any other flag combination it is added, after the special nodes
            // if there are any.
            if (filter != SignalTreeFilter.SpecialNodes)
            {
               var noConfigNode = new Node(EmptyNodeText, EmptyNodeImageIndex + imgIndexOffset);
               AddNode(noConfigNode, allNodes);
            }
            return;
         }

         // Created fresh on every fill before any CreateSignalNode call, which files temporarily
         // disabled signals under it; it is added to the tree at the end only if it received
         // children.
         tempDisabledNode = new Node(Properties.Resources.SignalTreeTempDisabled, 23 + imgIndexOffset);
         // Each flag is copied into a field because CreateSignalNode, IsModuleAllowedInternal and
         // the loops below read them; they keep these values until the next Fill.
         showInvalid = (filter & SignalTreeFilter.Invalid) == SignalTreeFilter.Invalid;
         showTempDisabled = (filter & SignalTreeFilter.TempDisabled) == SignalTreeFilter.TempDisabled;
         showAnalog = (filter & SignalTreeFilter.Analog) == SignalTreeFilter.Analog;
         showDigital = (filter & SignalTreeFilter.Digital) == SignalTreeFilter.Digital;
         showText = (filter & SignalTreeFilter.Technostring) == SignalTreeFilter.Technostring;
         showVector = (filter & SignalTreeFilter.Vector) == SignalTreeFilter.Vector;
         showCameras = (filter & SignalTreeFilter.Camera) == SignalTreeFilter.Camera;

         bOnlyWriteable = (filter & SignalTreeFilter.OnlyWriteable) == SignalTreeFilter.OnlyWriteable;
         showInspectraModule = (filter & SignalTreeFilter.InspectraWithoutOrbit) == SignalTreeFilter.InspectraWithoutOrbit;
         showInspectraOrbitModule = (filter & SignalTreeFilter.InspectraOrbit) == SignalTreeFilter.InspectraOrbit;
         showIncycleModule = (filter & SignalTreeFilter.InCycle) == SignalTreeFilter.InCycle;
         showPQUModule = (filter & SignalTreeFilter.PQU) == SignalTreeFilter.PQU;
         showPlaceholders = (filter & SignalTreeFilter.Placeholders) == SignalTreeFilter.Placeholders;
         switch (mode)
         {
            case SignalTreeMode.Modules:
               foreach (CModule mod in config.Modules)
               {
                  if (!IsModuleAllowedInternal(mod))
                     continue;

                  Node modNode = new Node(string.Format("{0}. {1}", mod.ModuleNr, mod.Name), mod.ImageIndex + imgIndexOffset);
                  modNode.Tag = mod;

                  bool bModuleAdded = false;
                  // Modules of the listed types get a key, which makes them report an id from
                  // GetCheckedSignalIds and GetDragIds and keeps them in the tree and visible even
                  // without child signals. The PQU branch is only tried when none of the first
                  // three conditions match.
                  if (showInspectraModule && Array.IndexOf(showInspectraModule_modTypes, mod.ModuleType) >= 0 || 
                      showInspectraOrbitModule && mod.ModuleType == InspectraOrbit_modType  ||
                      showIncycleModule && Array.IndexOf(showInCycleModule_modTypes, mod.ModuleType) >= 0)
                  {
                     modNode.Key = PdaId.CreateInspectraId(mod.ModuleNr);
                     bModuleAdded = true;
                  }
                  else if (showPQUModule && Array.IndexOf(showPQUModule_modTypes, mod.ModuleType) >= 0)
                  {
                     modNode.Key = PdaId.CreatePQUId(mod.ModuleNr);
                     bModuleAdded = true;
                  }
                  // Applies to connector signals and simple module signals alike in this mode;
                  // Groups and Signals modes never hide these checkboxes.
                  bool hideCheckbox = mod.ModuleType == hideCheckBox_modType;
                  if (mod is CStructuredModule) // connectors
                  {
                     CStructuredModule strMod = (CStructuredModule)mod;
                     for (int iCon = 0; iCon < strMod.Connectors.Length; iCon++)
                     {
                        CConnector con = strMod.Connectors[iCon];
                        // Connectors without any signal are skipped before a node is built, and
                        // connectors whose signals are all filtered out are dropped below.
                        if (con.Signals.Length == 0)    // no signals on this connector
                           continue;
                        // The connector label starts with its base id string, followed by the
                        // connector name.
                        var firstSignal = con.BaseId;
                        Node conNode = new Node(firstSignal.IdString + " " + con.Name, con.ImageIndex + imgIndexOffset);
                        conNode.Tag = con;
                        for (int iSig = 0; iSig < con.Signals.Length; iSig++)
                        {
                           CSignal sig = con.Signals[iSig];
                           if (!IsSignalAllowedInternal(sig))
                              continue;
                           // These checks run before CreateSignalNode, so here a non-digital
                           // signal is dropped when Analog is off even if it is text or camera,
                           // and an invalid signal is dropped even when TempDisabled is set.
                           if (!showInvalid && !sig.Valid)
                              continue;
                           if (sig.Digital && !showDigital)   // no digital
                              continue;
                           if (!sig.Digital && !showAnalog)    // no analog
                              continue;
                           Node signalNode = CreateSignalNode(sig, hideCheckbox);
                           if (signalNode != null)
                              AddNode(signalNode, conNode.Nodes);
                        }
                        if (conNode.Nodes.Count != 0)
                        {
                           AddNode(conNode, modNode.Nodes);
                        }
                     }

                  }
                  else  // simple module, CModule
                  {
                     // The Analog array is also walked for camera modules and for text signals;
                     // CreateSignalNode then decides per signal from its type.
                     if (showAnalog || showCameras && mod.ModuleType == showCameras_modType || showText)
                     {
                        for (int iSig = 0; iSig < mod.Analog.Length; iSig++)
                        {
                           CSignal sig = mod.Analog[iSig];
                           if (!IsSignalAllowedInternal(sig))
                              continue;
                           Node signalNode = CreateSignalNode(sig, hideCheckbox);
                           if (signalNode != null)
                              AddNode(signalNode, modNode.Nodes);
                        }
                     }
                     if (showDigital)
                     {
                        for (int iSig = 0; iSig < mod.Digital.Length; iSig++)
                        {
                           CSignal sig = mod.Digital[iSig];
                           if (!IsSignalAllowedInternal(sig))
                              continue;
                           Node signalNode = CreateSignalNode(sig, hideCheckbox);
                           if (signalNode != null)
                              AddNode(signalNode, modNode.Nodes);
                        }
                     }
                  }
                  // A module appears if it got a key or at least one child; a module whose signals
                  // were all filtered out is omitted.
                  if (bModuleAdded || modNode.Nodes.Count > 0)
                  {
                     AddNode(modNode, allNodes);
                  }
               }
               if (showVector)
               {
                  // The Vectors heading is created lazily, on the first vector that passes the
                  // filter, so no empty heading is added.
                  Node vectorGroup = null;
                  foreach (CGroup group in config.Groups)
                  {
                     if (!group.Vector)
                        continue;

                     if (!IsVectorAllowedInternal(group))
                        continue;

                     if (vectorGroup == null)
                     {
                        vectorGroup = new Node(Properties.Resources.Vectors, 112 + imgIndexOffset);
                        AddNode(vectorGroup, allNodes);
                     }

                     // Vectors use the full group name here, backslashes included, since Modules
                     // mode has no folder hierarchy.
                     Node vectorNode = CreateVectorNode(group, group.Name);
                     if (vectorNode != null)
                        AddNode(vectorNode, vectorGroup.Nodes);
                  }
               }

               if (showPlaceholders)
               {
                  AddFilledPlaceholderNode();
               }
               break;
            case SignalTreeMode.Groups:
               {
                  // Module-level filtering of group signals is needed only when some module can be
                  // rejected: cameras are hidden, only writeable modules are shown, or a module
                  // number or type is blocked.
                  bool bOnlyAllowedModules = (showCameras == false) || bOnlyWriteable || blockedModType >= 0 || blockedModNr >= 0;
                  // currentModNr and bModuleAllowed cache the last module lookup across all
                  // groups, so consecutive signals from the same module reuse the result. Signals
                  // of modules 3, 3, 5 cause two GetModule scans.
                  int currentModNr = -1;
                  bool bModuleAllowed = false;

                  for (int iGroup = 0; iGroup < config.Groups.Length; iGroup++)
                  {
                     CGroup group = config.Groups[iGroup] as CGroup;
                     string[] groupNameParts = SplitGroupName(group.Name);   // split the name into group folder names and the actual signal name

                     int insertIndex = 0;
                     // Folders are created before the vector checks, so a skipped vector can leave
                     // an empty folder; UpdateNodeVisibility later hides folders without visible
                     // content.
                     NodeCollection parentNodes = GetGroupParentNodes(allNodes, groupNameParts, 0, ref insertIndex);

                     if (group.Vector)
                     {
                        if (!showVector || !IsVectorAllowedInternal(group))
                           continue;
                        Node vectorNode = CreateVectorNode(group, groupNameParts[groupNameParts.Length - 1]);
                        if (vectorNode != null)
                           InsertNode(vectorNode, insertIndex, parentNodes);
                     }
                     else //group scalar
                     {
                        Node groupNode = CreateGroupNode(group, groupNameParts[groupNameParts.Length - 1]);
                        InsertNode(groupNode, insertIndex, parentNodes);

                        // The group node gets a key from PdaId.CreateInspectraId for the first
                        // data source that is a module of a listed type, which lets it report an
                        // id from GetDragIds and GetCheckedSignalIds.
                        if (showInspectraModule && group.Datasources != null && group.Datasources.Count > 0)
                        {
                           var modInfo = group.Datasources.Find(x => x is CModule m && Array.IndexOf(showInspectraModule_modTypes, m.ModuleType) >= 0) as CModule;
                           if (modInfo != null)
                           {
                              groupNode.Key = PdaId.CreateInspectraId(modInfo.ModuleNr);
                           }
                        }

                        for (int iSig = 0; iSig < group.Signals.Length; iSig++)
                        {
                           CSignal sig = group.Signals[iSig];
                           if (!IsSignalAllowedInternal(sig))
                              continue;
                           if (!showInvalid && !sig.Valid)   // no invalid
                              continue;
                           // Digital is tested first, and signals with image index 118 are
                           // governed by showCameras, so in this mode a digital text signal
                           // depends on showDigital.
                           if (sig.Digital)
                           {
                              if (!showDigital)   // no digital
                                 continue;
                           }
                           else if (sig.ImageIndex == 118)
                           {
                              if (!showCameras)   // no cameras
                                 continue;
                           }
                           else if (sig.IsText)
                           {
                              if (!showText)
                                 continue;
                           }
                           else if (!showAnalog)    // no analog
                              continue;
                           if (bOnlyAllowedModules)  // some modules aren't allowed -> don't show signal that belong to these modules
                           {
                              if (currentModNr != (int)sig.Id.ModuleNr)
                              {
                                 currentModNr = (int) sig.Id.ModuleNr;
                                 CModule mod = GetModule(currentModNr);
                                 bModuleAllowed = mod != null && IsModuleAllowedInternal(mod);
                              }

                              if (!bModuleAllowed)
                              { // Signal of a module that is not allowed ---> don't show
                                 continue;
                              }
                           }

                           // CreateSignalNode applies the delegate, type and validity checks again
                           // and moves temporarily disabled signals to their own branch.
                           Node node = CreateSignalNode(sig);
                           if (node != null)
                              AddNode(node, groupNode.Nodes);
                        }
                     }
                  }
                  if (showPlaceholders)
                  {
                     AddFilledPlaceholderNode();
                  }
               }
               break;

            case SignalTreeMode.Signals:
               // Order of analog and digital
               // directly over I/O configuration structure

               foreach (CModule mod in config.Modules)
               {
                  // Signals mode adds signal nodes directly to the root collection, the analog
                  // signals of each module before its digital ones, in configuration order.
                  if (!IsModuleAllowedInternal(mod))
                     continue;
                  if (showAnalog || showCameras && mod.ModuleType == showCameras_modType || showText)
                  {
                     for (int iSig = 0; iSig < mod.Analog.Length; iSig++)
                     {
                        CSignal sig = mod.Analog[iSig];
                        if (!IsSignalAllowedInternal(sig))
                           continue;
                        Node signalNode = CreateSignalNode(sig);
                        if (signalNode != null)
                           AddNode(signalNode, allNodes);
                     }
                  }
                  if (showDigital)
                  {
                     for (int iSig = 0; iSig < mod.Digital.Length; iSig++)
                     {
                        CSignal sig = mod.Digital[iSig];
                        if (!IsSignalAllowedInternal(sig))
                           continue;
                        Node signalNode = CreateSignalNode(sig);
                        if (signalNode != null)
                           AddNode(signalNode, allNodes);
                     }
                  }
               }
               // Vectors follow all module signals as root-level nodes named with their full group
               // name.
               if (showVector)
               {
                  foreach (CGroup group in config.Groups)
                  {
                     if (!group.Vector)
                        continue;
                     if (!IsVectorAllowedInternal(group))
                        continue;

                     Node vectorNode = CreateVectorNode(group, group.Name);
                     if (vectorNode != null)
                        AddNode(vectorNode, allNodes);
                  }
               }
               if (showPlaceholders)
               {
                  AddFilledPlaceholderNode();
               }

               break;
         }
         // Added last, so the temporarily disabled branch follows every other top-level node.
         if (tempDisabledNode.Nodes.Count > 0)
            AddNode(tempDisabledNode, allNodes);

         // Runs after all nodes exist, because a folder's visibility depends on its complete
         // subtree.
         UpdateNodeVisibility();
      }

      /// <summary>
      /// Adds a heading with one child per placeholder definition; with a null or empty list no
      /// heading is created.
      /// </summary>
      private void AddFilledPlaceholderNode()
      {
         if (placeholders != null && placeholders.Count > 0)
            {
               var placeholderListNode = AddNode(new Node(Properties.Resources.Placeholders, InspectraExpert_modType + imgIndexOffset), allNodes);
               foreach (var placeholder in placeholders)
               {
                  AddNode(CreatePlaceholderNode(placeholder), placeholderListNode.Nodes);
               }
            }
      }

      /// <summary>
      /// Looks up the node registered for the string form of the id. Temporarily disabled signals
      /// and hidden vector sub signals are found too, while signals filtered out in the last Fill
      /// return null.
      /// </summary>
      public Node GetSignalNode(SignalId signalId)
      {
         if (nodeKeys.TryGetValue(signalId.ToString(), out var node))
            return node;
         return null;
      }

      /// <summary>
      /// Uses the same key format as CreateVectorNode, so only vectors built in the last Fill are
      /// found.
      /// </summary>
      public Node GetVectorNode(string vectorName)
      {
         var id = PdaId.CreateVectorId(vectorName);
         if (nodeKeys.TryGetValue(id, out var node))
            return node;
         return null;
      }

      /// <summary>
      /// Enable changes of collection-relevant properties for filling.
      /// </summary>
      public void BeginStateChange()
      {
         // Setters keep storing values but skip Fill and UpdateCheckBoxes until EndStateChange.
         // The flag is not counted, so after nested Begin calls the first EndStateChange
         // re-enables the refill.
         doSetActions = false;
      }

      /// <summary>
      /// Disable changes of collection-relevant properties for filling.<br/>
      /// When an action has not happened during the state change, you can optionally force it.
      /// </summary>
      public void EndStateChange(bool doAction = true)
      {
         // Without a preceding BeginStateChange this returns at once and does not fill, even with
         // doAction true.
         if (doSetActions)
            return;
         doSetActions = true;
         // Pass false when the caller fills the tree itself afterwards; checkbox visibility is not
         // reapplied here.
         if (doAction)
            Fill(mode);
      }
      #endregion

      /// <summary>
      /// Raised while this class changes check states itself; UpdateAfterCheck returns false while
      /// it is set.
      /// </summary>
      public bool IgnoreCheckChange
      {
         get { return bIgnoreCheckChange; }
         set
         {
            if (bIgnoreCheckChange == value)
               return;
            bIgnoreCheckChange = value;
         }
      }

      #region Checkboxes
      public bool CheckBoxes
      {
         get { return showCheckboxes; }
         set
         {
            showCheckboxes = value;
            if (doSetActions)
               UpdateCheckBoxes(allNodes);
         }
      }

      /// <summary>
      /// Depth first, children before their parent. Every node gets either a visible or a hidden
      /// checkbox, which replaces the hidden checkboxes CreateSignalNode set for vector sub signals
      /// and some module signals.
      /// </summary>
      private void UpdateCheckBoxes(NodeCollection nodes)
      {
         if (nodes == null)
            return;
         foreach (Node node in nodes)
         {
            UpdateCheckBoxes(node.Nodes);
            if (showCheckboxes)
               node.CheckStates = NodeCheckStates.ShowCheckbox;
            else
               node.CheckStates = NodeCheckStates.Hidden;
         }
      }

      public void UncheckAllNodes()
      {
         // The guard stays raised for the whole walk, so the check changes made here are not
         // propagated again by UpdateAfterCheck.
         IgnoreCheckChange = true;
         UncheckNodes(allNodes);
         IgnoreCheckChange = false;
      }

      private static void UncheckNodes(NodeCollection nodes)
      {
         foreach (Node node in nodes)
         {
            // Descends only into nodes that were not already unchecked, relying on an unchecked
            // node having only unchecked descendants.
            if (node.CheckState != CheckState.Unchecked)
            {
               node.CheckState = CheckState.Unchecked;
               if (node.Nodes.Count > 0)
                  UncheckNodes(node.Nodes);
            }
         }
      }

      public void UpdateChecks()
      {
         UpdateChecksForNodes(allNodes);
      }

      /// <summary>
      /// Returns the combined state of a collection and writes it into each parent on the way up.
      /// Any mixed child, or checked and unchecked children together, gives Mixed; all unchecked
      /// gives Unchecked; otherwise Checked. An empty collection yields Checked because no flag is
      /// raised.
      /// </summary>
      protected CheckState UpdateChecksForNodes(NodeCollection nodes)
      {
         bool bUnchecked = false;
         bool bChecked = false;
         bool bMixed = false;
         foreach (Node node in nodes)
         {
            if (node.Nodes.Count > 0)
               node.CheckState = UpdateChecksForNodes(node.Nodes);
            switch (node.CheckState)
            {
               case CheckState.Unchecked:
                  bUnchecked = true;
                  break;
               case CheckState.Checked:
                  bChecked = true;
                  break;
               default:
                  bMixed = true;
                  break;
            }
         }
         if (bMixed || (bChecked && bUnchecked))
            return CheckState.Mixed;
         else if (bUnchecked)
            return CheckState.Unchecked;
         return CheckState.Checked;
      }

      /// <summary>
      /// Propagates a check on node: all descendants take its Checked value, and ancestors are
      /// recomputed. Returns false without changes while a propagation is already running, so
      /// changes raised from inside it are ignored.
      /// </summary>
      public bool UpdateAfterCheck(Node node)
      {
         if (IgnoreCheckChange)
            return false;
         IgnoreCheckChange = true;

         CheckChildNodes(node, node.Checked);
         if (node.Parent != null)
            UpdateCheckStateNode(node.Parent);

         IgnoreCheckChange = false;
         return true;
      }

      /// <summary>
      /// Sets every descendant, at any depth, to the same checked value.
      /// </summary>
      private static void CheckChildNodes(Node parentNode, bool bCheck)
      {
         foreach (Node node in parentNode.Nodes)
         {
            node.Checked = bCheck;
            if (node.Nodes.Count > 0)
               CheckChildNodes(node, bCheck);
         }
      }

      /// <summary>
      /// Recomputes one node from its direct children and climbs to the parent only when the state
      /// changed, so propagation stops at the first unchanged ancestor. With three children, three
      /// checked gives Checked, none checked or mixed gives Unchecked, and two checked gives Mixed.
      /// </summary>
      private static void UpdateCheckStateNode(Node node)
      {
         CheckState stateBefore = node.CheckState;
         int iChecked = 0;
         int iMixed = 0;
         foreach (Node child in node.Nodes)
         {
            switch (child.CheckState)
            {
               case CheckState.Checked:
                  iChecked++;
                  break;
               case CheckState.Mixed:
                  iMixed++;
                  break;
            }
         }
         if (iChecked == 0 && iMixed == 0)
            node.CheckState = CheckState.Unchecked;
         else if (iChecked == node.Nodes.Count && iMixed == 0)
            node.CheckState = CheckState.Checked;
         else
            node.CheckState = CheckState.Mixed;
         if (stateBefore != node.CheckState && node.Parent != null)
            UpdateCheckStateNode(node.Parent);
      }
      #endregion

      #region special nodes (extra nodes)
      /// <summary>
      /// Counts the registered special nodes, whether or not the SpecialNodes flag is in the
      /// filter.
      /// </summary>
      public int NrSpecialNodes { get { return specialNodes.Count; } }

      /// <summary>
      /// Wraps the id and text in a CSignal so the node behaves like a signal node for search,
      /// visibility and keys. This overload only records the node and sets the SpecialNodes flag;
      /// the node appears after the next Fill.
      /// </summary>
      public void AddSpecialNode(ulong id, string text, int imageIndex)
      {
         CSignal sig = new CSignal(new SignalId(id), text, string.Empty, string.Empty, DataType.dtInt16, 10000, false, false, string.Empty, string.Empty, false);
         Node node = new Node(text, imageIndex + imgIndexOffset);
         node.Tag = sig;
         node.Key = sig.Id.ToString();
         specialNodes.Add(node);

         filter |= SignalTreeFilter.SpecialNodes;
      }

      /// <summary>
      /// Same as the image-index overload, but uses the given image without the offset and refills
      /// the tree at once, even between BeginStateChange and EndStateChange.
      /// </summary>
      public void AddSpecialNode(ulong id, string text, Image image)
      {
         CSignal sig = new CSignal(new SignalId(id), text, string.Empty, string.Empty, DataType.dtInt16, 10000, false, false, string.Empty, string.Empty, false);
         Node node = new Node(text);
         node.Image = image;
         node.Tag = sig;
         node.Key = sig.Id.ToString();
         specialNodes.Add(node);
         filter |= SignalTreeFilter.SpecialNodes;

         Fill(Mode);
      }

      /// <summary>
      /// The SpecialNodes flag stays in the filter after clearing; with no nodes left it adds
      /// nothing to the tree.
      /// </summary>
      public void ClearSpecialNodes()
      {
         specialNodes.Clear();
         Fill(mode);
      }

      /// <summary>
      /// Linear search comparing the id stored in the CSignal tag of each special node.
      /// </summary>
      public Node GetSpecialNode(SignalId id)
      {
         foreach (Node n in specialNodes)
         {
            CSignal sig = n.Tag as CSignal;
            if (sig != null && sig.Id == id)
               return n;
         }
         return null;
      }

      public bool IsSpecialNode(Node n)
      {
         return specialNodes.Contains(n);
      }
      #endregion

      /// <summary>
      /// Upper-cases the pattern once and returns one result per matching visible node, in
      /// depth-first tree order.
      /// </summary>
      public List<ISignalSearchResult> SearchNodes(string searchPattern, bool searchInComments)
      {
         searchPattern = searchPattern.ToUpper();
         List<ISignalSearchResult> items = new List<ISignalSearchResult>();
         Search(allNodes, searchPattern, searchInComments, items);
         return items;
      }

      private void Search(NodeCollection nodes, string searchPattern, bool searchInComments, List<ISignalSearchResult> items)
      {
         foreach (Node n in nodes)
         {
            // If node is not visible (was deleted by Filter, the search is not executed
            if (n.Visible)
            {
               // Invisible nodes are skipped together with their subtree, so hidden vector sub
               // signals and hidden folders never produce results.
               CSignal sig = n.Tag as CSignal;
               if (sig != null)
               {
                  string key = n.Key as string;
                  bool result = false;
                  // Tests the key, then the name, then the two comments, stopping at the first
                  // match; comments count only when searchInComments is set.
                  if (SearchHelper.MatchString(searchPattern, key, false))
                     result = true;
                  else if (SearchHelper.MatchString(searchPattern, GetSignalName(sig), false))
                     result = true;
                  else if (searchInComments
                     && SearchHelper.MatchString(searchPattern, GetSignalComment1(sig), false))
                     result = true;
                  else if (searchInComments
                     && SearchHelper.MatchString(searchPattern, GetSignalComment2(sig), false))
                     result = true;

                  // The key is passed both as Key and as Id, and the group name is filled only in
                  // Groups mode.
                  if (result)
                     items.Add(new SearchResult(0, key, key, GetSignalName(sig), GetSignalComment1(sig), GetSignalComment2(sig), GetModuleName(n), GetGroupName(n), sig, n.ImageIndex));
               }
               else
               {

                  CGroup vector = n.Tag as CGroup;
                  if (vector != null)
                  {
                     // Group and vector nodes match on the full group name, not on the shortened
                     // text shown in Groups mode.
                     if (SearchHelper.MatchString(searchPattern, vector.Name, false))
                     {
                        if (vector.Vector)
                        {
                           string vectorName = n.Key as string;
                           // A vector node without a string key is skipped, and this continue also
                           // skips searching its children.
                           if (vectorName == null)
                              continue;
                           items.Add(new SearchResult(0, vectorName, string.Empty, vector.Name, string.Empty, string.Empty, GetModuleName(n), string.Empty, vector, n.ImageIndex));
                        }
                        else
                        {
                           // Scalar groups also carry the signal ids gathered by
                           // GetGroupSubSignalIds.
                           var groupSubIds = GetGroupSubSignalIds(n);

                           items.Add(new SearchResultExtended(0, vector.Name, string.Empty, vector.Name, string.Empty, string.Empty, string.Empty, GetGroupName(n), vector, n.ImageIndex, groupSubIds));
                        }
                     }
                  }
               }
               if (n.Nodes.Count > 0)
                  Search(n.Nodes, searchPattern, searchInComments, items);
            }
         }
      }

      /// <summary>
      /// Collects the ids of the group's own signals from the configuration rather than from child
      /// nodes, so filtered-out signals are included. Child nodes that are themselves groups add
      /// their ids too, and a node with any other tag yields an empty list.
      /// </summary>
      private static List<string> GetGroupSubSignalIds(Node node)
      {
         var ids = new List<string>();
         if (node.Tag is CGroup group)
         {
            foreach (var sig in group.Signals)
            {
               ids.Add(sig.Id.ToString());
            }

            foreach (Node child in node.Nodes)
            {
               ids.AddRange(GetGroupSubSignalIds(child));
            }
         }
         return ids;
      }

      /// <summary>
      /// Resolves the module from the module number in the signal id via the configuration;
      /// non-signal nodes and unknown modules give an empty string.
      /// </summary>
      private string GetModuleName(Node node)
      {
         if (node == null)
            return string.Empty;
         CSignal sig = node.Tag as CSignal;
         if (sig != null)
         {
            int modNr = (int)sig.Id.ModuleNr;
            CModule mod = Config.GetModule(modNr);
            if (mod != null)
               return mod.Name;
         }
         return string.Empty;
      }

      /// <summary>
      /// Only Groups mode reports a group. For a signal it climbs to the nearest ancestor tagged
      /// with a CGroup and returns its full name; for a group it returns the parent's group name,
      /// which is empty when the parent is a folder, since folder nodes carry no tag.
      /// </summary>
      private string GetGroupName(Node node)
      {
         if (mode != SignalTreeMode.Groups)
            return string.Empty;

         // go till node is group and not signal
         if (node.Tag is CSignal)
         {
            while (!(node?.Tag is CGroup))
            {
               if (node?.Parent == null)
                  return string.Empty;
               node = node.Parent;
            }
            if (node.Tag is CGroup group)
               return group.Name;
         }
         else if (node.Tag is CGroup) // is a folder
         {
            if (node.Parent == null)
               return string.Empty;
            if (node.Parent.Tag is CGroup parentGroup)
               return parentGroup.Name;
         }

         return string.Empty;
      }

      /// <summary>
      /// A signal contributes an id built by PdaId.CreateId from the signal, any other node its
      /// string key if it has one. With subNodes the whole subtree is added depth first, hidden
      /// nodes included.
      /// </summary>
      public List<string> GetDragIds(Node node, bool subNodes)
      {
         List<string> ids = new List<string>();
         if (node == null)
            return ids;

         var sig = node.Tag as CSignal;
         if (sig != null)
         {
            ids.Add(PdaId.CreateId(sig));
         }
         else if (node.Key is string key)
         {
            ids.Add(key);
         }

         if (!subNodes)
            return ids;
         foreach (Node child in node.Nodes)
         {
            ids.AddRange(GetDragIds(child, true));
         }

         return ids;
      }

      public List<string> GetCheckedSignalIds()
      {
         return GetCheckedKeys(allNodes);
      }

      /// <summary>
      /// Skips invisible nodes and their subtrees, and lists the children's keys before their
      /// parent's. Checked nodes without a string key, such as folders, add nothing.
      /// </summary>
      private static List<string> GetCheckedKeys(NodeCollection nodes)
      {
         List<string> ids = new List<string>();
         if (nodes == null)
            return ids;

         foreach (Node node in nodes)
         {
            if (!node.Visible)
               continue;
            ids.AddRange(GetCheckedKeys(node.Nodes));
            if (node.Checked)
            {
               if (node.Key is string key)
                  ids.Add(key);
            }
         }
         return ids;
      }

      public void CheckSignalIds(List<string> signalIds)
      {
         if (signalIds == null)
            return;

         // A hash set gives constant-time key lookups during the walk.
         var idsList = new HashSet<string>(signalIds);

         IgnoreCheckChange = true;
         // Starting from the collection's parent node lets that node's check state be recomputed
         // as well.
         if (allNodes.ParentNode != null)
            SetCheckedKeys(allNodes.ParentNode, idsList);
         else
            SetCheckedKeys(allNodes, idsList);
         IgnoreCheckChange = false;
      }

      /// <summary>
      /// Recursively checks the children of node first
      /// </summary>
      /// <param name="node">root node to start the search</param>
      /// <param name="keys">the list of keys that should be checked</param>
      /// <returns>the number of checked nodes, or -1</returns>
      private static int SetCheckedKeys(Node node, ICollection<string> keys)
      {
         // Passes an initial count of zero, so the result is this node's own count, 0 or 1, or -1
         // when it ends up Mixed.
         int iChecked = 0;

         int iNodeChecked = SetCheckedKeys(node.Nodes, keys);

         return SetCheckedKeys(node, keys, iChecked, iNodeChecked);
      }

      /// <summary>
      /// Returns how many nodes in the collection end up Checked after their subtrees are
      /// processed, or -1 once any of them is Mixed; after -1 the count is no longer updated.
      /// </summary>
      private static int SetCheckedKeys(NodeCollection nodes, ICollection<string> keys)
      {
         int iChecked = 0;

         foreach (Node node in nodes)
         {
            int iNodeChecked = SetCheckedKeys(node.Nodes, keys);
            iChecked = SetCheckedKeys(node, keys, iChecked, iNodeChecked);
         }

         return iChecked;
      }

      private static int SetCheckedKeys(Node node, ICollection<string> keys, int iChecked, int iNodeChecked)
      {
         // Only signal and group nodes take their checked state from the key set; folders, modules
         // and connectors get their state from their children below.
         if (node.Tag is CSignal || node.Tag is CGroup)
            node.Checked = keys.Contains(node.Key as string);

         // The parent state comes from the child count: 0 gives Unchecked, the full child count
         // gives Checked, anything else, including -1, gives Mixed. Three children with a result
         // of 2 give Mixed, and a Mixed grandchild passes -1 up, making every ancestor Mixed.
         if (node.Nodes.Count > 0)
         {
            if (iNodeChecked == 0)
               node.CheckState = CheckState.Unchecked;
            else if (iNodeChecked == node.Nodes.Count)
               node.CheckState = CheckState.Checked;
            else
               node.CheckState = CheckState.Mixed;
         }

         if (iChecked >= 0)
         {
            if (node.CheckState == CheckState.Mixed)
               iChecked = -1;  // will set all ancestors to mixed
            else if (node.CheckState == CheckState.Checked)
               iChecked++;
         }

         return iChecked;
      }

      /// <summary>
      /// Starts from the collection's parent node when there is one, so that node is hidden as well
      /// when nothing visible remains.
      /// </summary>
      private void UpdateNodeVisibility()
      {
         if (allNodes.ParentNode != null)
            UpdateNodeVisibility(allNodes.ParentNode);
         else
            UpdateNodeVisibility(allNodes);
      }

      private static void UpdateNodeVisibility(Node node)
      {
         if (UpdateNodeVisibility(node.Nodes) > 0)
            node.Visible = true;
         else
            node.Visible = false;
      }

      /// <summary>
      /// Returns the number of visible items in nodes and sets each node's visibility. Signal,
      /// vector and placeholder nodes keep their current visibility and count 1 when visible; all
      /// other nodes are shown only when their subtree holds a visible item. A folder whose only
      /// child is a hidden signal node counts 0 and is hidden.
      /// </summary>
      private static int UpdateNodeVisibility(NodeCollection nodes)
      {
         int iVisible = 0;

         foreach (Node node in nodes)
         {
            int iNodeVis = 0;
            if (node.Tag is CSignal)
            {
               if (node.Visible)
                  iNodeVis++;
            }
            else
            {
               var g = node.Tag as CGroup;
               if (g != null && g.Vector)
               {
                  if (node.Visible) // it's already hidden
                     iNodeVis++;
               }
               else if (node.Tag is PlaceholderDefinition)  // count fill-placeholder nodes
               {
                  if (node.Visible)
                     iNodeVis++;
               }
               else
               {
                  iNodeVis = UpdateNodeVisibility(node.Nodes);
                  // The key test matches the keys given to module nodes in Modules mode, which let
                  // such modules appear without children.
                  if (node.Visible && node.Tag is CModule && !string.IsNullOrEmpty(node.Key as string))
                  {
                     // A module node with a key stays visible even without visible child nodes
                     iNodeVis++;
                  }
               }
            }
            if (iNodeVis > 0)
               node.Visible = true;
            else
               node.Visible = false;
            iVisible += iNodeVis;
         }
         return iVisible;
      }
      #region Images

      /// <summary>
      /// A single static image list shared by every instance.
      /// </summary>
      public static readonly ImageList ImageList = SignalTreeImageList.List;
      #endregion

      /// <summary>
      /// Result record built by SearchNodes, which always passes 0 as ProviderId.
      /// </summary>
      public class SearchResult : ISignalSearchResult
      {
         public int ProviderId { get; set; }

         public string Key { get; set; }
         public string Id { get; set; }
         public string Name { get; set; }
         public string Comment1 { get; set; }
         public string Comment2 { get; set; }
         public string Module { get; set; }
         public string Group { get; set; }
         public object Tag { get; set; }
         public int ImageIndex { get; set; }

         public SearchResult(int providerId, string key, string id, string name, string comment1, string comment2, string module, string group, object tag, int imageIndex)
         {
            this.ProviderId = providerId;
            this.Key = key;
            this.Id = id;
            this.Name = name;
            this.Comment1 = comment1;
            this.Comment2 = comment2;
            this.Module = module;
            this.Group = group;
            this.Tag = tag;
            this.ImageIndex = imageIndex;
         }

         /// <summary>
         /// Comma-separated fields in declaration order, leaving out Tag and ImageIndex.
         /// </summary>
         public override string ToString()
         {
            StringBuilder sb = new StringBuilder();
            sb.Append(this.ProviderId);
            sb.Append(", ");
            sb.Append(this.Key);
            sb.Append(", ");
            sb.Append(this.Id);
            sb.Append(", ");
            sb.Append(this.Name);
            sb.Append(", ");
            sb.Append(this.Comment1);
            sb.Append(", ");
            sb.Append(this.Comment2);
            sb.Append(", ");
            sb.Append(this.Module);
            sb.Append(", ");
            sb.Append(this.Group);
            return sb.ToString();
         }
      }

      /// <summary>
      /// Built for scalar group matches; SignalIds holds the ids gathered by GetGroupSubSignalIds.
      /// </summary>
      public class SearchResultExtended : SearchResult, ISignalSearchResultExtended
      {
         public List<string> SignalIds { get; set; }

         public SearchResultExtended(int providerId, string key, string id, string name, string comment1, string comment2, string module, string group, object tag, int imageIndex, List<string> signalIds)
            : base(providerId, key, id, name, comment1, comment2, module, group, tag, imageIndex)
         {
            this.SignalIds = signalIds;
         }
      }

      /// <summary>
      /// Maps node keys to the first node added with that key during the current fill; emptied by
      /// ClearNodes.
      /// </summary>
      private readonly Dictionary<object, Node> nodeKeys = new Dictionary<object, Node>();
      /// <summary>
      /// Added to every image index this class assigns, except for special nodes created with an
      /// explicit Image.
      /// </summary>
      private readonly int imgIndexOffset;
      private NodeCollection allNodes;
      /// <summary>
      /// Starting flags; the SpecialNodes flag is OR-ed in whenever a special node exists.
      /// </summary>
      private SignalTreeFilter filter = SignalTreeFilter.Default;
      private SignalTreeMode mode = SignalTreeMode.Modules;
      private CIoConfig config;
      private List<PlaceholderDefinition> placeholders;
      private Func<CModule, bool> isModuleAllowed;
      private Func<CSignal, bool> isSignalAllowed;
      private bool showCheckboxes;
      private bool bIgnoreCheckChange;
      private bool showInvalid;
      private bool showTempDisabled;
      private bool showAnalog;
      private bool showDigital;
      private bool showText;
      private bool showVector;
      private bool showCameras;
      private const int showCameras_modType = 84;   // module type of camera input module

      private const int hideCheckBox_modType = 27;  // module type of input output matrix; we hide the checkbox

      private bool bOnlyWriteable;
      private const int QPanelInput_modType = 115;
      private const int QPanelTextInput_modType = 323;
      private readonly int[] bOnlyWriteable_modTypes = new int[] { 115, 323 };   // module type of QPanel input and text module

      private bool showInspectraModule;
      private readonly int[] showInspectraModule_modTypes = new int[] { 181, 230, 330, 410 };  // possible module types of Inspectra modules

      private bool showInspectraOrbitModule;

      private bool showIncycleModule;
      private readonly int[] showInCycleModule_modTypes = new int[] { 344, 347 };  // possible module types of Inspectra cycle modules

      private bool showPQUModule;
      private readonly int[] showPQUModule_modTypes = new int[] { 233, 234, 235, 236, 237, 243, 248, 250, 258, 269, 270, 281, 283 };  // possible module types of PQU modules
      private bool showPlaceholders;

      /// <summary>
      /// Rebuilt on each Fill; it holds the temporarily disabled signal nodes until it is attached
      /// at the end of the fill.
      /// </summary>
      private Node tempDisabledNode;

      /// <summary>Contains the working set of signal ids; can be null.</summary>
      private HashSet<string> signalIdFilter;

      /// <summary>
      /// -1 for both fields means no block; BlockedModuleType treats every value below zero as
      /// disabled.
      /// </summary>
      private int blockedModNr = -1;
      private int blockedModType = -1;

      /// <summary>
      /// Text and image index of the node shown when Config is null; EmptyNodeImageIndex is also
      /// shifted by imgIndexOffset.
      /// </summary>
      public string EmptyNodeText { get; set; } = Resources.NoServers;
      public int EmptyNodeImageIndex { get; set; } = 273;

      private readonly List<Node> specialNodes = new List<Node>();
      /// <summary>
      /// False between BeginStateChange and EndStateChange, which suppresses the automatic refill
      /// in the setters.
      /// </summary>
      private bool doSetActions = true;
      private const int InspectraExpert_modType = 181;
      private const int InspectraMCARotorBars_modType = 230;
      private const int InspectraTeach_modType = 330;
      private const int InspectraAI_modType = 410;
      private const int InspectraOrbit_modType = 305;

      private const int InspectraCycleExpert_modType = 344;
      private const int InspectraCycleTeach_modType = 347;

      private const int qualeliaPQUMain_modType = 233;
      private const int qualeliaPQUBasic_modType = 234;
      private const int qualeliaPQUPower_modType = 235;
      private const int qualeliaPQUSpectrum_modType = 236;
      private const int qualeliaPQUAdvanced_modType = 237;
      private const int qualeliaPQUAggregation_modType = 243;
      private const int qualeliaPQUStandardPart_modType = 248;
      private const int qualeliaPQUPhasor_modType = 250;
      private const int qualeliaPQUDebug_modType = 258;
      private const int qualeliaPQUSymmetry_modType = 269;
      private const int qualeliaPQUFlicker_modType = 270;
      private const int qualeliaPQUCommutationNotches_modType = 281;
      private const int qualeliaPQUEvents_modType = 283;
   }
}
