using System;
using System.Collections.Generic;

using System.Windows.Forms;

namespace Aldavo.StdUI
{
    /// <summary>
    /// Default Tree node
    /// </summary>
    public class DefaultTreeNode: TreeNode
    {
        #region define variables

        #region protected variables
        private string name = string.Empty;
        private string key = string.Empty;
        private List<TreeNode> childs;
        /// <summary>
        /// Nodes start out expanded. This flag is separate from TreeNode.IsExpanded.
        /// </summary>
        private bool myIsExpanded = true;
        private TreeNode parent = null;

        //Tag to store additional data
        private object tag = null;
        /// <summary>
        /// These fields back Tag and Tag2. Tag hides TreeNode.Tag, so code that holds the node as a
        /// TreeNode reads and writes the base property instead.
        /// </summary>
        private object tag2 = null;

        /// <summary>
        /// Nodes can neither be selected nor expanded until these flags are set.
        /// </summary>
        private bool canSelect = false;
        private bool canExpand = false;
        #endregion

        #region private variables

        private System.Windows.Forms.Control myUIControl;
        private System.Windows.Forms.CheckBox myUICheckBox;
        private bool mySelected;
        #endregion
        #endregion

        #region accessors

        /// <summary>
        /// Sets the associated CheckBox UI
        /// </summary>
        public System.Windows.Forms.CheckBox UICheckBox    
        {
            // Assigning a box does not copy the current Selected value into it. The box only
            // follows from the next Selected assignment.
            set
            {
                this.myUICheckBox = value;
            }
        }


        /// <summary>
        /// Returns the associated ui control of this TreeNode
        /// </summary>
        public System.Windows.Forms.Control UIControl
        {
            get
            {
                return this.myUIControl;
            }
            set
            {
                this.myUIControl = value;
            }
        }
        /// <summary>
        /// get or set the expanded state
        /// </summary>
        public bool Expanded
        {
            get
            {
                return this.myIsExpanded;
            }
            set
            {
                this.myIsExpanded = value;
            }
        }
        /// <summary>
        /// get or set the key
        /// </summary>
        public string Key
        {
            get
            {
                return key;
            }
            set
            {
                key = value;
            }
        }

        /// <summary>
        /// get or set additional data
        /// </summary>
        public object Tag       
        {
            get
            {
                return this.tag;
            }
            set
            {
                this.tag = value;
            }
        }

        /// <summary>
        /// get or set second additional data
        /// </summary>
        public object Tag2      
        {
            get
            {
                return this.tag2;
            }
            set
            {
                this.tag2 = value;
            }
        }

        /// <summary>
        /// getter and setter to canSelect
        /// </summary>
        public bool CanSelect
        {
            get
            {
                return this.canSelect;
            }
            set
            {
                this.canSelect = value;
            }
        }

        /// <summary>
        /// getter and setter to canExpand
        /// </summary>
        public bool CanExpand
        {
            get
            {
                return this.canExpand;
            }
            set
            {
                this.canExpand = value;
            }
        }

        /// <summary>
        /// getter and setter to checked state
        /// </summary>
        public bool Selected
        {
            get
            {
                return this.mySelected;
            }
            set
            {
                // The field is updated before the box, so a CheckedChanged handler that reads
                // Selected sees the new value.
                this.mySelected = value;
                if (this.myUICheckBox != null)
                {
                    this.myUICheckBox.Checked = value;
                }
            }
        }


        /// <summary>
        /// Returns true if node is Root node.
        /// </summary>
        public bool Root
        {
            get
            {
                // This depends only on the parent passed to the constructor, not on
                // TreeNode.Parent. A node built without a parent reports Root even after it is
                // added to a tree.
                if (this.parent != null)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        } // Root

        #endregion


        /// <summary>
        /// constructor taking a name
        /// </summary>
        /// <param name="name">Name of DefaultTreeNode.</param>
        public DefaultTreeNode(string name)
            : this(name, null)
        { 
        }
        /// <summary>
        /// constructor taking a name plus the parent
        /// </summary>
        /// <param name="name">Name of DefaultTreeNode.</param>
        /// <param name="parent">Parent TreeNode of this DefaultTreeNode.</param>
        public DefaultTreeNode(string name, TreeNode parent)
            : this(name, parent, new List<TreeNode>())
        { 
        }

       
        /// <summary>
        /// Constructor creates DI with name, parent and list of DI's.
        /// </summary>
        /// <param name="name">Name of DefaultTreeNode.</param>
        /// <param name="parent">Parent TreeNode of this DefaultTreeNode.</param>
        /// <param name="childs">List of DefaultTreeNodes' children which derives from TreeNode class.</param>
        public DefaultTreeNode(string name, TreeNode parent, List<TreeNode> childs)
        {
            this.parent = parent;
            this.name = name;
            // The list is stored by reference, so the caller and this node share it. A null list
            // makes every child method throw NullReferenceException.
            this.childs = childs;
        } // constructor

        /// <summary>
        /// Returns true if the node has children.
        /// </summary>
        public bool isChilds()              
        {
            if (this.childs.Count > 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Returns childs as List objects.
        /// </summary>
        public List<TreeNode> getChilds()   
        {
            // This returns the live list, not a copy, so changes the caller makes affect this
            // node.
            return this.childs;
        }

        /// <summary>
        /// Adds DI to list of child DIs.
        /// </summary>
        /// <param name="child">Child that will be added to list of child DIs.</param>
        public void addChild(TreeNode child)    
        {
            // Duplicates and null are accepted. TreeNode.Nodes is not changed.
            childs.Add(child);
        }

        /// <summary>
        /// Removes DI from list of child DIs if child is found.
        /// </summary>
        /// <param name="child">Child that will be removed if found.</param>
        /// <returns>Returns <code>true</code> if child is found, othervise <code>false</code>.</returns>
        public bool removeChild(TreeNode child)     
        {
            // Only the first equal entry is removed. If the child was added twice, this returns
            // true while one copy remains.
            if (childs.Contains(child))
            {
                childs.Remove(child);
                return true;
            }
            return false;
        } // removeChild


        /// <summary>
        /// Clears list of child DIs.
        /// </summary>
        public void clearChilds()           
        {
            // This only clears the separate list; TreeNode.Nodes keeps its nodes.
            childs.Clear();
        } // clearChilds

        /// <summary>
        /// Returns parent TreeNode object.
        /// </summary>
        public TreeNode getParent()         
        {
            return this.parent;
        } // getParent

        /// <summary>
        /// Return name of DefaultTreeNode.
        /// </summary>
        public string getName()             
        {
            return this.name;
        } // getName
    } // Class
} // Namespace
