/*
 * Defines a DevExpress popup editor that shows a tree of server and local multi queries and holds
 * the one selected. RepositoryItemQueryEdit adds the editor name "QueryEdit" to the editor
 * registry, and the static constructor of QueryEdit runs that registration before the type is
 * first used. The editor's user fills ServerQueries, LocalQueries and the source names. QueryPopup
 * reads them when it opens and writes the user's choice back through SelectedQuery, which also
 * sets EditValue to the query's full name. Setting a source name raises an event so that an open
 * popup can relabel its tree.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Popup;
using DevExpress.XtraEditors.Registrator;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;
using qualelia.HD.Common;
using qualelia.View.HdQueries.Controls;
using qualelia.View.HdQueries.Properties;

namespace qualelia.View.HdQueries
{
    #region QueryEdit

    [UserRepositoryItem("RegisterEdit")]
    public class RepositoryItemQueryEdit : RepositoryItemPopupBase
    {
        // Register a new in-place editor named "QueryEdit"
        public static void RegisterEdit()
        {
            // The name given here is the same string both classes return from EditorTypeName,
            // which ties the repository item and the editor together.
            EditorRegistrationInfo.Default.Editors.Add(
                new EditorClassInfo("QueryEdit",
                    typeof(QueryEdit),
                    typeof(RepositoryItemQueryEdit),
                    typeof(PopupBaseEditViewInfo),
                    new ButtonEditPainter(),
                    false,
                    (EditImageIndexes)15,
                    typeof(DevExpress.Accessibility.PopupEditAccessible)));
        }

        public RepositoryItemQueryEdit()
        {
            // With focus and text editing off, the value can change only through the popup, not by
            // typing.
            AllowFocused = false;
            TextEditStyle = TextEditStyles.DisableTextEditor;
        }

        public override string EditorTypeName => "QueryEdit";
    }


    public class QueryEdit : PopupBaseEdit
    {
        #region fields

        private IMultiHdQuery selection;
        private string serverSourceName;
        private string localSourceName;
        /// <summary>
        /// The popup's edit button invokes this public delegate field. After it returns, the popup
        /// reloads both query lists, so a handler may change or replace them.
        /// </summary>
        public EventHandler EditQueriesClick;

        #endregion

        #region ctor and prop

        static QueryEdit()
        {
            RepositoryItemQueryEdit.RegisterEdit();
        }

        /// <summary>
        /// this(queryType) runs first and sets both names to empty. The fields are then written
        /// directly, so no change event fires during construction.
        /// </summary>
        public QueryEdit(QueryType queryType, string serverSourceName, string localSourceName) : this(queryType)
        {
            this.serverSourceName = serverSourceName;
            this.localSourceName = localSourceName;
        }

        public QueryEdit(QueryType queryType)
        {
            QueryType = queryType;
            selection = null;
            ServerQueries = null;
            LocalQueries = null;
            serverSourceName = string.Empty;
            localSourceName = string.Empty;
        }

        /// <summary>
        /// Locked that a query cannot be modified (new, delete, rename etc.)
        /// </summary>
        public bool Locked { get; set; }


        /// <summary>
        /// Read-only after construction. The popup passes it to its tree.
        /// </summary>
        public QueryType QueryType { get; }

        public override string EditorTypeName => "QueryEdit";

        #endregion

        #region overrides

        protected override PopupBaseForm CreatePopupForm()
        {
            return new QueryPopup(this);
        }

        #endregion
        
        public event EventHandler<QueryNodeSourceChangedEventArgs> ServerSourceNameChanged;
        public event EventHandler<QueryNodeSourceChangedEventArgs> LocalSourceNameChanged;
        public string ServerSourceName
        {
            get { return serverSourceName; }
            set
            {
                // The event fires before the field is updated, so a handler reading the property
                // still sees the old name while the new one is in the arguments. It also fires
                // when the value does not change.
                ServerSourceNameChanged?.Invoke(this, new QueryNodeSourceChangedEventArgs(serverSourceName, value));
                serverSourceName = value;
            }
        }
        public string LocalSourceName
        {
            get { return localSourceName; }
            set
            {
                LocalSourceNameChanged?.Invoke(this, new QueryNodeSourceChangedEventArgs(localSourceName, value));
                localSourceName = value;
            }
        }
        public List<IMultiHdQuery> ServerQueries { get; set; }
        public List<IMultiHdQuery> LocalQueries { get; set; }
        public IMultiHdQuery SelectedQuery
        {
            get => selection;
            set
            {
                selection = value;
                // EditValue carries only the full-name string, while the query object itself is
                // kept in selection. Null sets the text to empty.
                EditValue = value == null ? string.Empty : value.FullName;
                // OnEditValueChanged is called here explicitly, so listeners are notified on every
                // set, including when the same query is set again.
                OnEditValueChanged();
            }
        }

        public bool ContainsQuery(IMultiHdQuery query)
        {
            // A null list counts as empty. List.Contains compares queries with their Equals.
            if (ServerQueries != null && ServerQueries.Contains(query)) {
                return true;
            }

            if (LocalQueries != null && LocalQueries.Contains(query)) {
                return true;
            }

            return false;
        }
    }

    #endregion
}
