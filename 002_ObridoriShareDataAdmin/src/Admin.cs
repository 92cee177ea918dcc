/*
 * Holds query and table-link settings for a node and sorts the nodes of an admin tree into kinds.
 * NodeInfo only stores values set by callers. Ancilliary tells the root apart by reference and
 * reads the StudioTreeNode kept in each other node's Tag. It looks at the parent, recursively, to
 * spot data sources nested under another data source.
 */
using System;
using System.Data.Common;
using Obridor.Shared.DbConnection;
using Obridor.Shared.Core;
using System.Windows.Forms;
using System.Text.RegularExpressions;

using log4net;

using Obridor.iShareMaps.Studio.Interfaces;

namespace Obridor.iShareData.Admin
{
    public class NodeInfo
    {

        #region variables

        /// <summary>
        /// Starts as null while the string fields start empty, so callers must check for null
        /// before iterating the selected fields.
        /// </summary>
        private string[] _sSelectedFields = null;
        private string _sSQL = string.Empty;
        private string _sTableName = string.Empty;
        private string _sParentTableName = string.Empty;
        private string _sLinkField = string.Empty;
        private string _sParentLinkField = string.Empty;

        #endregion

        #region constructor

        public NodeInfo()
        {

        }

        #endregion

        #region properties

        public string sTableName { get { return _sTableName; } set { _sTableName = value; } }

        public string sParentTableName { get { return _sParentTableName; } set { _sParentTableName = value; } }

        public string sLinkField { get { return _sLinkField; } set { _sLinkField = value; } }

        public string sParentLinkField { get { return _sParentLinkField; } set { _sParentLinkField = value; } }

        public string[] sSelectedFields { get { return _sSelectedFields; } set { _sSelectedFields = value; } }

        public string sSQL { get { return _sSQL; } set { _sSQL = value; } }

        #endregion

    }

    public class Ancilliary
    {
        /// <summary>
        /// Unknown is returned for a null node and for any tag type the switch does not handle.
        /// </summary>
        public enum NodeType {Unknown, AdminRoot, DataSource, Fields, Scheduler, NestedDataSource, ChartView, Newsletter, Group, SearchConfig };

        private TreeNode _nodeRoot;
        /// <summary>
        /// Write-only and must be set before GetNodeType; otherwise the root is not recognised and
        /// goes to the Tag cast like any other node.
        /// </summary>
        public TreeNode RootNode { set { _nodeRoot = value; } }

        public Ancilliary()
        {

        }

        public NodeType GetNodeType(System.Windows.Forms.TreeNode node)
        {
            var nRetVal = NodeType.Unknown;

            if (node != null)
            {
                if (node == _nodeRoot)
                {
                    nRetVal = NodeType.AdminRoot;
                }
                else
                {
                    // The cast requires every non-root node's Tag to be a StudioTreeNode; any
                    // other object throws InvalidCastException.
                    switch (((StudioTreeNode)node.Tag).Type)
                    {
                        case StudioTreeNodeType.DataShareFields: nRetVal = NodeType.Fields; break;
                        case StudioTreeNodeType.DataShareGroup: nRetVal = NodeType.Group; break;
                        case StudioTreeNodeType.DataShareScheduler: nRetVal = NodeType.Scheduler; break;
                        case StudioTreeNodeType.DataShareViewChart: nRetVal = NodeType.ChartView; break;
                        case StudioTreeNodeType.DataShareNewsletter: nRetVal = NodeType.Newsletter; break;
                        case StudioTreeNodeType.DataShareSearch: nRetVal = NodeType.SearchConfig; break;
                        case StudioTreeNodeType.DataShareChild:
                            nRetVal = NodeType.DataSource;
                            // Only a direct DataSource parent nests. For root > A > B > C, A is
                            // DataSource and B is NestedDataSource, but C stays DataSource because
                            // its parent reports NestedDataSource.
                            if (node.Parent != _nodeRoot)
                            {
                                if (GetNodeType(node.Parent) == NodeType.DataSource)
                                    nRetVal = NodeType.NestedDataSource;
                            }
                            break;
                    }
                }
            }
            return nRetVal;
        }
    }

}
