using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Aldavo.StdUI
{
    /// <summary>
    /// Shows a TreeNode tree as indented rows: nodes that can expand get a "+"/"-" toggle, nodes
    /// that can be selected a check box bound to TreeNode.Selected. A selectable row can be
    /// dragged onto a PC list as "Aldavo.PhoneComm.Device.DeviceFileInfo" data (its Tag2); a PC
    /// list row dropped on the tree raises RowDropped.
    /// </summary>
    public class TreeControl : Panel
    {
        #region members
        /// <summary>Raised when a check box changes.</summary>
        public event EventHandler SelectionChanged;
        /// <summary>Raised with the ListControlItem of a PC list row dropped on the tree.</summary>
        public event Action<object> RowDropped;

        private TreeNode m_root;
        private List<CheckBox> m_boxes;
        private Point m_dragStart;
        #endregion

        /// <summary>
        /// An empty, scrolling tree.
        /// </summary>
        public TreeControl()
        {
            m_boxes = new List<CheckBox>();
            AutoScroll = true;
            AcceptDrop(this);
        }

        #region public interface
        /// <summary>
        /// Removes the shown tree's nodes and their rows.
        /// </summary>
        public void ClearTree()
        {
            if (m_root != null)
            {
                m_root.clearChilds();
            }
            InitializeTree(m_root);
        }

        /// <summary>
        /// Shows root's children (root itself has no row), expanded where Expanded is set.
        /// </summary>
        public void InitializeTree(TreeNode root)
        {
            m_root = root;
            Point scroll = AutoScrollPosition;
            AutoScrollPosition = Point.Empty;
            SuspendLayout();
            while (Controls.Count > 0)
            {
                Controls[0].Dispose();
            }
            m_boxes.Clear();
            if (root != null)
            {
                int top = 0;
                AddRows(root, 0, ref top);
            }
            ResumeLayout(true);
            AutoScrollPosition = new Point(-scroll.X, -scroll.Y);
            OnSelectionChanged(this, EventArgs.Empty);
        }

        /// <summary>Whether any shown check box is ticked.</summary>
        public bool HasSelection
        {
            get { return m_boxes.Exists(box => box.Checked); }
        }
        #endregion

        #region private
        /// <summary>
        /// Rows are placed one below the other from top (not docked, so the panel scrolls).
        /// </summary>
        private void AddRows(TreeNode parent, int depth, ref int top)
        {
            foreach (TreeNode node in parent.getChilds())
            {
                Panel row = new Panel();
                row.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                row.SetBounds(0, top, ClientSize.Width, 20);
                top += row.Height;
                row.Padding = new Padding(4 + depth * 16, 0, 0, 0);
                if (node.CanSelect)
                {
                    CheckBox box = new CheckBox();
                    box.Checked = node.Selected;
                    box.CheckedChanged += new EventHandler(this.OnSelectionChanged);
                    box.MouseDown += new MouseEventHandler(this.OnRowMouseDown);
                    box.MouseMove += new MouseEventHandler(this.OnRowMouseMove);
                    m_boxes.Add(box);
                    DefaultTreeNode defaultNode = node as DefaultTreeNode;
                    if (defaultNode != null)
                    {
                        defaultNode.UICheckBox = box;
                    }
                    AddRowContent(row, box, node, "");
                }
                else
                {
                    Label label = new Label();
                    label.Click += new EventHandler(this.OnToggle);
                    AddRowContent(row, label, node, node.CanExpand ? (node.Expanded ? "- " : "+ ") : "");
                }
                AcceptDrop(row);
                Controls.Add(row);
                if (node.Expanded)
                {
                    AddRows(node, depth + 1, ref top);
                }
            }
        }

        private void AddRowContent(Panel row, Control content, TreeNode node, string prefix)
        {
            content.AutoSize = true;
            content.Cursor = Cursors.Hand;
            content.Dock = DockStyle.Left;
            content.Tag = node;
            content.Text = prefix + node.getName();
            row.Controls.Add(content);
            AcceptDrop(content);
        }

        /// <summary>
        /// A drop lands on the control under the pointer, so the tree and each of its rows take it.
        /// </summary>
        private void AcceptDrop(Control control)
        {
            control.AllowDrop = true;
            control.DragEnter += delegate(object sender, DragEventArgs e)
            {
                e.Effect = e.Data.GetDataPresent(typeof(MyDownloadsHandler.ListControlItem)) ? DragDropEffects.Copy : DragDropEffects.None;
            };
            control.DragDrop += delegate(object sender, DragEventArgs e)
            {
                object row = e.Data.GetData(typeof(MyDownloadsHandler.ListControlItem));
                if (row != null && RowDropped != null)
                {
                    RowDropped(row);
                }
            };
        }

        private void OnSelectionChanged(object sender, EventArgs e)
        {
            CheckBox box = sender as CheckBox;
            if (box != null)
            {
                ((TreeNode)box.Tag).Selected = box.Checked;
            }
            if (SelectionChanged != null)
            {
                SelectionChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Opens or closes a folder; the rows are rebuilt after the click has finished.
        /// </summary>
        private void OnToggle(object sender, EventArgs e)
        {
            TreeNode node = (TreeNode)((Control)sender).Tag;
            node.Expanded = !node.Expanded;
            BeginInvoke(new MethodInvoker(() => InitializeTree(m_root)));
        }

        private void OnRowMouseDown(object sender, MouseEventArgs e)
        {
            m_dragStart = e.Location;
        }

        private void OnRowMouseMove(object sender, MouseEventArgs e)
        {
            Size drag = SystemInformation.DragSize;
            if (e.Button == MouseButtons.Left && (Math.Abs(e.X - m_dragStart.X) > drag.Width || Math.Abs(e.Y - m_dragStart.Y) > drag.Height))
            {
                DoDragDrop(new DataObject("Aldavo.PhoneComm.Device.DeviceFileInfo", ((TreeNode)((Control)sender).Tag).Tag2), DragDropEffects.Copy);
            }
        }
        #endregion
    }
}
