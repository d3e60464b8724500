namespace Aldavo.StdUI
{
    using System.Collections.Generic;

    /// <summary>
    /// Node in the UI tree; Root tells whether it has a parent, and getChilds lists its direct
    /// children.
    /// </summary>
    public interface TreeNode
    {
        object Tag { get; set; }
        object Tag2 { get; set; }
        string Key { get; set; }
        bool CanExpand { get; set; }
        bool CanSelect { get; set; }
        bool Selected { get; set; }
        bool Expanded { get; set; }
        /// <summary>
        /// Tells whether the node currently has any children.
        /// </summary>
        bool isChilds();
        bool Root { get; }
        void clearChilds();
        bool removeChild(TreeNode child);
        TreeNode getParent();
        List<TreeNode> getChilds();
        void addChild(TreeNode child);
        string getName();
    }
}
