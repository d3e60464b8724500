/*
 * Shows a table built from caller-supplied cell panels. addHeader creates resizable, clickable
 * column headers, and addRow wraps each row's cells in a striped row panel, placed either in the
 * sortable list area or in a separate notification area above the headers. Clicking a header sorts
 * the list rows by that column's text and re-stacks their panels, while splitter moves resize
 * every cell to its header's width. Each cell and its nested controls are mapped to their row
 * panel, so hover highlighting, double clicks and drag starts can be traced back to the row's tag.
 * Files dropped on the list, and rows dragged out of it, are passed to the downloads window
 * through the main form singleton, and skin images are reloaded whenever the main form raises its
 * skinning event.
 */
using System;
using Aldavo.StdUI.SkinLoading;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;


namespace Aldavo.StdUI {    
    public class ListControl : UserControl, ISkinImplementer {
        /// <summary>
        /// Raised with the row tag and the checkbox whenever a row's selection checkbox changes
        /// state, whether the user or code changed it.
        /// </summary>
        public MainForm.ClickEvent EventClickSelectCheckBox;
        /// <summary>
        /// Raised by ClearList with a null tag after all rows and selection checkboxes are gone, so
        /// listeners can drop any selection they hold.
        /// </summary>
        public MainForm.ClickEvent EventResetSelections;
        /// <summary>
        /// Raised with the row panel's tag when a cell, or a control nested in it, is
        /// double-clicked; the selection checkbox has no double-click handler.
        /// </summary>
        public MainForm.ClickEvent EventDoubleClick;

        /// <summary>
        /// Cell lists of the list-area rows. Sort reorders this list, and the sort loop walks it in
        /// this order rather than in panel order.
        /// </summary>
        private List<ArrayList> m_ListContents;
        /// <summary>
        /// Cell lists of the notification rows; these are only resized, never sorted.
        /// </summary>
        private List<ArrayList> m_NotificationContents;
        /// <summary>
        /// Maps each list-area cell list to its row panel by reference, because ArrayList does not
        /// override equality; adding the same ArrayList twice throws.
        /// </summary>
        private Dictionary<ArrayList, Control> m_SyncListAndUI;
        /// <summary>
        /// Checkboxes of every selectable row, list and notification rows alike, in insertion
        /// order.
        /// </summary>
        private List<CheckBox> m_RowSelection;
        /// <summary>
        /// Header panels in column order. A column's index here is also its Tag and its key in
        /// m_ColumnSortings, and the panel's Width sets the width of that column's cells.
        /// </summary>
        private ArrayList m_ColumnHeaders;
        /// <summary>
        /// Sort direction per column index, starting as eUndefined; Sort changes only the entry at
        /// m_SortIndex.
        /// </summary>
        private Dictionary<int, ESortingMode> m_ColumnSortings;
        private enum ESortingMode {
            eAscending,
            eDescending,
            eUndefined
        }
        /// <summary>
        /// Column the list is sorted by. It defaults to 0, so Sort needs at least one header to
        /// exist or the dictionary lookup throws.
        /// </summary>
        private int m_SortIndex;
        /// <summary>
        /// Maps each cell, and every control nested in it, to the row panel that holds it; hover,
        /// double click and drag use it to find the row.
        /// </summary>
        private Dictionary<Control, Control> m_rowParent;
        /// <summary>
        /// Set on a left-button press over a cell and cleared on release, drop or drag leave;
        /// OnMouseMove starts a drag only while it is set.
        /// </summary>
        private bool m_BeginDrag;
        private Point m_DragBeginPoint = new Point(0, 0);

        public ListControl() {
            m_ListContents = new List<ArrayList>();
            m_NotificationContents = new List<ArrayList>();
            m_ColumnHeaders = new ArrayList();
            m_RowSelection = new List<CheckBox>();
            m_rowParent = new Dictionary<Control, Control>();
            m_SyncListAndUI = new Dictionary<ArrayList, Control>();
            m_ColumnSortings = new Dictionary<int, ESortingMode>();
            InitializeComponent();
            // Registers SkinnifyMe only if the main form already exists; Dispose removes it again.
            AddMeToSkinningListener();
            DoubleBufferer.SetDoubleBufferAll(this);
        }
        /// <summary>
        /// A visible header gets a height of 25. The width has no effect because the header is
        /// docked to the top and stretched. Hidden means zero size, which leaves only the
        /// notification rows showing.
        /// </summary>
        public void SetNotificationTitle(string text, bool visible) {
            if (visible) {
                this.notificationHeader.Size = new System.Drawing.Size(10, 25);
            } else {
                this.notificationHeader.Size = new System.Drawing.Size(0, 0);
            }
            this.notificationTitleLabel.Text = text;
        }

        /// <summary>
        /// Appends a column: a header panel of the given width holding a title label and a
        /// sort-direction picture, followed by a 2-pixel gray splitter that resizes it.
        /// </summary>
        public void addHeader(string title, int width) {
            this.headerControl.SuspendLayout();
            Panel panel = new Panel();
            Splitter split = new Splitter();

            panel.Dock = DockStyle.Left;
            panel.Size = new Size(width, 25);
            
            split.Dock = DockStyle.Left;
            split.MinExtra = 2;
            split.MinSize = 2;
            split.Size = new Size(2, 25);
            split.BackColor = Color.Gray;

            panel.BackgroundImageLayout = ImageLayout.Stretch;
            

            this.headerControl.Controls.Add(panel);
            this.headerControl.Controls.Add(split);
            // Bringing the panel and then the splitter to the front makes them the last docked
            // controls, so the new column lines up after the existing ones with its splitter on
            // its right.
            panel.BringToFront();
            split.BringToFront();

            // The key is the column count before this header is added, which equals the Count-1
            // tag set below; for example, the third header gets key 2 and tag 2.
            m_ColumnSortings.Add(m_ColumnHeaders.Count, ESortingMode.eUndefined);
            m_ColumnHeaders.Add(panel);
        
            Label label = new Label();
            PictureBox picture = new PictureBox();
            
            label.Text = title;
            label.BackColor = Color.Transparent; 
            label.ForeColor = Color.Black; 
            label.Dock = DockStyle.Left; 
            label.TextAlign = ContentAlignment.MiddleLeft;
            
            picture.Dock = DockStyle.Right;
            picture.BackColor = Color.Transparent; 
            picture.BackgroundImageLayout = ImageLayout.Center;
            picture.Size = new Size(7, 7);

            panel.Controls.Add(picture);
            panel.Controls.Add(label);

            // All three controls carry the column index, so a click on any of them sorts by that
            // column.
            panel.Tag = m_ColumnHeaders.Count-1;
            label.Tag = m_ColumnHeaders.Count-1;
            picture.Tag = m_ColumnHeaders.Count-1;

            // Sort Column on pressing
            panel.Click += this.OnMouseClickHeader;
            label.Click += this.OnMouseClickHeader;
            picture.Click += this.OnMouseClickHeader;

            // Both the moving and the moved events resize the cells, so the cells follow the
            // splitter while it is dragged.
            split.SplitterMoved += this.onChangeColumnHeader;
            split.SplitterMoving += this.onChangeColumnHeader;

            this.headerControl.ResumeLayout(true);
        }
       
        /// <summary>
        /// Wraps the given cell panels into one row. Every element must be a Panel and the count
        /// must match the header count; the Nth cell takes the Nth column's width.
        /// </summary>
        public Panel addRow(ArrayList rowItemsArray, object tag, string tooltiptext, bool selectable, bool notification) {

            if (rowItemsArray.Count != m_ColumnHeaders.Count) {
                throw new Exception();
            }

            Panel parent = new Panel();
            // The stripe colour depends on how many rows the list area already holds, counted
            // before this row is added, even for notification rows; Sort recomputes it later from
            // the row's final position.
            if (listArea.Controls.Count % 2 == 0) {
                parent.BackColor = Color.FromArgb(255, 255, 255);
            } else {
                parent.BackColor = Color.FromArgb(235, 235, 235);
            }
            parent.MouseEnter += this.onMouseOver;
            parent.MouseLeave += this.onMouseLeave;
            parent.Dock = DockStyle.Top;
            parent.Size = new Size(20, 18);
            parent.Padding = new Padding(0);
            parent.Margin = new Padding(0);

            // Handlers are wired before the checkbox is added, so the checkbox gets no tooltip,
            // drag or double-click handling and has no entry in m_rowParent.
            foreach (Panel panel in rowItemsArray) {
                SetEventHandling(panel, parent, tooltiptext);
                panel.Dock = DockStyle.Left;
                parent.Controls.Add(panel);
                panel.BringToFront();
            }
            if (selectable) {
                CheckBox checkBox = new CheckBox();
                checkBox.Padding = new Padding(5, 0, 0, 0);
                checkBox.AutoSize = true;
                checkBox.Dock = DockStyle.Left;
                checkBox.Tag = tag;
                // The lambda captures the checkbox itself, so it reports the tag stored on that
                // checkbox.
                checkBox.CheckedChanged += (sender, e) => {
                    if (EventClickSelectCheckBox != null) {
                        EventClickSelectCheckBox(checkBox.Tag, checkBox);
                    }
                };
                m_RowSelection.Add(checkBox);
                ((Panel)rowItemsArray[0]).Controls.Add(checkBox);
            }
            if (notification) {
                notificationArea.Controls.Add(parent);
                m_NotificationContents.Add(rowItemsArray);
            } else {
                // Only list-area rows are registered for Sort; notification rows keep the order
                // they were added in.
                m_SyncListAndUI.Add(rowItemsArray, parent);
                m_ListContents.Add(rowItemsArray);
                listArea.Controls.Add(parent);
            }
            parent.Tag = tag;
            toolTip.SetToolTip(parent, tooltiptext);
            parent.BringToFront();
            // Resizes every cell of every row to its column's current width, not only the cells of
            // this row.
            updateLocations();
            // double buffer the row and all controls inside it
            DoubleBufferer.SetDoubleBufferAll(parent);
            return parent;
        }

        /// <summary>
        /// Walks the control tree below a cell depth first, giving every control the tooltip and
        /// mouse handlers and recording its row panel.
        /// </summary>
        private void SetEventHandling(Control control, Control parent, string tooltipText) {
            toolTip.SetToolTip(control, tooltipText);
            control.Click += this.OnMouseClickSubPanel;
            control.MouseDown += this.OnMouseDown;
            control.MouseUp += this.OnMouseUp;
            control.MouseMove += this.OnMouseMove;
            control.MouseEnter += this.onMouseOverSubPanel;
            control.MouseLeave += this.OnMouseLeaveSubPanel;
            control.DoubleClick += this.OnDoubleClick;

            // A control that is already mapped keeps its first row panel.
            if (!m_rowParent.ContainsKey(control)) {
                m_rowParent.Add(control, parent);
            }
            // Each child, nested containers included, gets its handlers once, from the recursion.
            for (int index = 0; index < control.Controls.Count; index++) {
                SetEventHandling(control.Controls[index], parent, tooltipText);
            }
        }

        private void OnMouseClickHeader(object sender, EventArgs e) {
            // The Tag is the column index set in addHeader.
            int index = (int)((Control)sender).Tag;
            if (index < 0 || index >= m_ColumnHeaders.Count) return;
            m_SortIndex = index;
            // Toggling is allowed here, so repeated clicks on one column switch between descending
            // and ascending.
            Sort(true);
        }

        /// <summary>
        /// Updates the current column's direction, sorts the cell lists by that column's text and
        /// re-stacks the row panels to match. A column still at eUndefined always becomes
        /// eDescending; with allowToggling false, a set direction is kept, which is how EndUpdate
        /// reapplies the current order.
        /// </summary>
        public void Sort(bool allowToggling) {
            switch (this.m_ColumnSortings[this.m_SortIndex]) {
                case ESortingMode.eUndefined:
                    this.m_ColumnSortings[this.m_SortIndex] = ESortingMode.eDescending;
                    break;
                case ESortingMode.eDescending:
                    if (allowToggling) {
                        this.m_ColumnSortings[this.m_SortIndex] = ESortingMode.eAscending;
                    }
                    break;
                case ESortingMode.eAscending:
                    if (allowToggling) {
                        this.m_ColumnSortings[this.m_SortIndex] = ESortingMode.eDescending;
                    }
                    break;
            }
            // Compares the first non-empty text in each cell with a culture-sensitive string
            // comparison, always ascending; the direction is applied below when the child index is
            // chosen.
            this.m_ListContents.Sort((p1, p2) => {
                string p1Text = this.GetCellText(this.m_SortIndex, p1);
                string p2Text = this.GetCellText(this.m_SortIndex, p2);

                return p1Text.CompareTo(p2Text);
            });
            ESortingMode sortingMode = this.m_ColumnSortings[this.m_SortIndex];
            Color evenRowColor = Color.FromArgb(255, 255, 255);
            Color oddRowColor = Color.FromArgb(235, 235, 235);
            listArea.SuspendLayout();
            UpdateSortPicture(this.m_SortIndex);
            for (int index = 0; index < this.m_ListContents.Count; ++index) {

                Control actPanel = this.m_SyncListAndUI[this.m_ListContents[index]];
                // Ascending puts the Nth sorted row at child index N; otherwise the order is
                // mirrored. For example, with 3 rows the first sorted row gets index 2 and the
                // last gets index 0.
                int childIndex = (sortingMode == ESortingMode.eAscending) ? index : this.m_ListContents.Count - (index + 1);
                this.listArea.Controls.SetChildIndex(actPanel, childIndex);
                // Stripes are recomputed from the new child index so they still alternate after
                // the reordering.
                if (childIndex % 2 == 0) {
                    actPanel.BackColor = evenRowColor;
                } else {
                    actPanel.BackColor = oddRowColor;
                }
            }
            listArea.ResumeLayout(true);
        }
        /// <summary>
        /// Shows the direction image on the sorted column and the neutral image on every other
        /// column's picture box.
        /// </summary>
        private void UpdateSortPicture(int sortIndex) {
            Bitmap sortImage = SkinGetter.GetBitmap("PNG9054");
            switch (m_ColumnSortings[sortIndex]) {
                case ESortingMode.eDescending:
                    sortImage = SkinGetter.GetBitmap("PNG9053");
                    break;
                case ESortingMode.eAscending:
                    sortImage = SkinGetter.GetBitmap("PNG9052");
                    break;
            }
            for (int index = 0; index < m_ColumnHeaders.Count; ++index) {
                Panel headerPanel = (Panel)m_ColumnHeaders[index];
                foreach (Control controlInHeader in headerPanel.Controls) {
                    if (controlInHeader is PictureBox) {
                        if (sortIndex == index) {
                            ((PictureBox)controlInHeader).BackgroundImage = sortImage;
                        } else {
                            ((PictureBox)controlInHeader).BackgroundImage = SkinGetter.GetBitmap("PNG9054");
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Returns the text of the first child control of the given cell whose text is not empty,
        /// or an empty string when none has text; the selection checkbox has empty text and so is
        /// skipped.
        /// </summary>
        private string GetCellText(int index, ArrayList rowItems) {
            Control panel = (Control)rowItems[index];
            string text = string.Empty;
            foreach (Control control in panel.Controls) {
                if (!control.Text.Equals(string.Empty)) {
                    text = control.Text;
                    break;
                }
            }
            return text;
        }
        /// <summary>
        /// Removes every list and notification row but keeps the headers and their sort directions.
        /// </summary>
        public void ClearList() {
            StartUpdate();
            m_ListContents.Clear();
            m_NotificationContents.Clear();
            m_SyncListAndUI.Clear();
            m_rowParent.Clear();
            int count = listArea.Controls.Count;
            // Disposing a child removes it from the collection, so walking from the end keeps the
            // remaining indices valid.
            for (int i = count; i > 0; i--) {
                listArea.Controls[i - 1].Dispose();
            }
            listArea.Controls.Clear();

            int notificationCount = notificationArea.Controls.Count;
            for (int i = notificationCount; i > 0; i--) {
                notificationArea.Controls[i - 1].Dispose();
            }
            notificationArea.Controls.Clear();

            m_RowSelection.Clear();
            // EndUpdate sorts the now empty list, which also refreshes the header sort pictures.
            EndUpdate();
            toolTip.RemoveAll();
            if (EventResetSelections != null) {
                EventResetSelections(null, this);
            }
        }
        public void StartUpdate() {
            listArea.SuspendLayout();
        }
        public void EndUpdate() {
            listArea.ResumeLayout(true);
            // Re-sorts without toggling, so newly added rows follow the current column order.
            Sort(false);
        }
        /// <summary>
        /// Returns the tags of all checked selection boxes in the order the rows were added, not in
        /// display order.
        /// </summary>
        public List<object> GetSelectedTags() {
            List<object> tags = new List<object>();
            foreach (CheckBox SelectBox in m_RowSelection) {
                if (SelectBox.Checked) {
                    tags.Add(SelectBox.Tag);
                }
            }
            return tags;
        }

        private void onMouseOverSubPanel(object sender, EventArgs e) {
            Control control = (Control)sender;

            // Controls not in the map, such as the selection checkbox, are ignored.
            if (this.m_rowParent.ContainsKey(control)) {
                Control parent = this.m_rowParent[control];
                onMouseOver(parent, e);
            }
        }
        private void OnMouseLeaveSubPanel(object sender, EventArgs e) {
            Control control = (Control)sender;

            if (this.m_rowParent.ContainsKey(control)) {
                Control parent = this.m_rowParent[control];
                onMouseLeave(parent, e);
            }
        }
        private void OnDoubleClick(object sender, EventArgs e) {
            if (EventDoubleClick != null) {
                Control control = (Control)sender;
                if (this.m_rowParent.ContainsKey(control)) {
                    Control parent = this.m_rowParent[control];
                    EventDoubleClick(parent.Tag, this);
                }
            }

        }
        private void OnDragFeedBack(object sender, GiveFeedbackEventArgs e) {
        }
        private void OnDragDrop(object sender, DragEventArgs e) {

            // Only drops that OnDragEnter accepted with Copy are handled.
            if (e.Effect != System.Windows.Forms.DragDropEffects.Copy) {
                return;
            }

            // Plain files go to the import handler and the device file info format goes to the
            // copy-to-PC handler; any other data is ignored.
            if (e.Data.GetDataPresent(DataFormats.FileDrop) && !e.Data.GetDataPresent(DataFormats.Text)) {
                string[] droppedFiles = (string[])e.Data.GetData(DataFormats.FileDrop, false);
                Singletons.MainFormObj.myDownloadsWindow.DownloadTabs.EventClickImport(droppedFiles, this);
            } else if (e.Data.GetDataPresent("Aldavo.PhoneComm.Device.DeviceFileInfo")) {
                object droppedInfos = e.Data.GetData("Aldavo.PhoneComm.Device.DeviceFileInfo");
                Singletons.MainFormObj.myDownloadsWindow.DownloadTabs.EventClickToPC(droppedInfos, this);
            }
            m_BeginDrag = false;
        }

        private void OnDragEnter(object sender, DragEventArgs e) {
            // Accept only file and don't accept COMLink drag'n'drop
            if (e.Data.GetDataPresent(DataFormats.FileDrop) && !e.Data.GetDataPresent(DataFormats.Text)) {
                e.Effect = DragDropEffects.Copy;

                // Accept COMLink native data type
            } else if (e.Data.GetDataPresent("Aldavo.PhoneComm.Device.DeviceFileInfo")) {
                e.Effect = DragDropEffects.Copy;
            }
        }

        private void OnDragLeave(object sender, EventArgs e) {
            m_BeginDrag = false;
        }
        private void OnDragOver(object sender, DragEventArgs e) {
        }
        /// <summary>
        /// Starts a drag of the pressed row once the cursor has moved off the press point while the
        /// button is held.
        /// </summary>
        private void OnMouseMove(object sender, MouseEventArgs e) {
            if (!this.m_BeginDrag || Cursor.Position == this.m_DragBeginPoint) {
                return;
            }
            try {
                Control rowControl = (Control)sender;
                //Search row panel
                do {
                    rowControl = rowControl.Parent;
                } while (rowControl != null && (rowControl.Tag == null || rowControl.Parent == null));

                DataObject dataObject = new DataObject();
                // The data carries the item's path as a file drop, the row tag stored under its
                // own type, and a plain string.
                dataObject.SetData(DataFormats.FileDrop, new string[] { Singletons.MainFormObj.myDownloadsWindow.DownloadTabs.GetHandler().GetListControlItemsPath(rowControl.Tag) });
                dataObject.SetData(rowControl.Tag);
                dataObject.SetData("PCD!");
                // DoDragDrop blocks until the drag ends.
                DoDragDrop(dataObject, DragDropEffects.Copy);
            } catch (Exception) {
                // ignore all exceptions - they have no impact. 
            }
        }
        private void OnMouseUp(object sender, MouseEventArgs e) {
            m_BeginDrag = false;
        }
        /// <summary>
        /// Records the screen position of the first left press; further presses while a drag is
        /// pending don't move it.
        /// </summary>
        private void OnMouseDown(object sender, MouseEventArgs e) {
            if (!m_BeginDrag && e.Button == MouseButtons.Left) {
                m_BeginDrag = true;
                m_DragBeginPoint = Cursor.Position;
            }
        }
        private void OnMouseClickSubPanel(object sender, EventArgs e) {
        }
        /// <summary>
        /// The sender is always a row panel, either directly or looked up through m_rowParent; its
        /// container, the list area or the notification area, gets the focus before the hover image
        /// is applied.
        /// </summary>
        private void onMouseOver(object sender, EventArgs e) {
            Panel panel = sender as Panel;
            listArea.SuspendLayout();
            panel.Parent.Focus();
            panel.BackgroundImage = SkinGetter.GetBitmap("PNG9001");
            listArea.ResumeLayout(true);
        }
        /// <summary>
        /// Clearing the hover image lets the row's stripe colour show again.
        /// </summary>
        private void onMouseLeave(object sender, EventArgs e) {
            Panel panel = sender as Panel;
            listArea.SuspendLayout();
            panel.BackgroundImage = null;
            listArea.ResumeLayout(true);
        }
        private void onChangeColumnHeader(object sender, SplitterEventArgs e) {
            listArea.SuspendLayout();
            updateLocations();
            listArea.ResumeLayout(true);
        }
        /// <summary>
        /// Sets each cell's width to the width of the header at the same index, for both list and
        /// notification rows; cells already at that width are left alone to avoid extra layout
        /// work.
        /// </summary>
        private void updateLocations() {
            foreach (ArrayList rowPanels in this.m_ListContents) {
                for (int i = 0; i < rowPanels.Count; i++) {
                    Panel cellPanel = (Panel)rowPanels[i];
                    int columnWidth = ((Panel)m_ColumnHeaders[i]).Width;
                    if (cellPanel.Size.Width != columnWidth) {
                        cellPanel.Size = new Size(columnWidth, cellPanel.Size.Height);
                    }
                }
            }

            foreach (ArrayList rowPanels in this.m_NotificationContents) {
                for (int i = 0; i < rowPanels.Count; i++) {
                    Panel cellPanel = (Panel)rowPanels[i];
                    int columnWidth = ((Panel)m_ColumnHeaders[i]).Width;
                    if (cellPanel.Size.Width != columnWidth) {
                        cellPanel.Size = new Size(columnWidth, cellPanel.Size.Height);
                    }
                }
            }
        }

        /// <summary>
        /// Reloads all skin images. Every header's picture is reset to the neutral image, so the
        /// sort arrow shows again only after the next Sort.
        /// </summary>
        public void SkinnifyMe() {
            this.listArea.BackgroundImage = SkinGetter.GetColorSlide("COLOR4002", "COLOR4003", true);
            this.headerControl.BackgroundImage = SkinGetter.GetBitmap("PNG9051");
            this.notificationHeader.BackgroundImage = SkinGetter.GetBitmap("PNG9051");
            foreach (Panel header in this.m_ColumnHeaders) {
                header.BackgroundImage = SkinGetter.GetBitmap("PNG9051");
                foreach (Control control in header.Controls) {
                    if (control is PictureBox) {
                        ((PictureBox)control).BackgroundImage = SkinGetter.GetBitmap("PNG9054");
                    }
                }
            }
        }
        public void AddMeToSkinningListener() {
            if (MainForm.mainForm != null) {
                MainForm.mainForm.SkinningListeners += this.SkinnifyMe;
            }
        }

        /// <summary>
        /// Unsubscribing here stops the main form's skinning event from holding on to a disposed
        /// control.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (this.components != null)) {
                this.components.Dispose();
            }
            if (disposing && MainForm.mainForm != null) {
                MainForm.mainForm.SkinningListeners -= this.SkinnifyMe;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the fixed layout. Controls added later are docked first, so from top to bottom
        /// the order is title, notification header, notification rows, column headers, and then the
        /// list area filling the rest. The drag handlers are attached to the list area only.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.titleArea = new System.Windows.Forms.Panel();
            this.Title = new System.Windows.Forms.Label();
            this.listArea = new System.Windows.Forms.Panel();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.headerControl = new System.Windows.Forms.Panel();
            this.notificationArea = new System.Windows.Forms.Panel();
            this.notificationHeader = new System.Windows.Forms.Panel();
            this.notificationTitleLabel = new System.Windows.Forms.Label();
            this.titleArea.SuspendLayout();
            this.notificationHeader.SuspendLayout();
            this.SuspendLayout();
            // 
            // titleArea
            // 
            this.titleArea.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.titleArea.Controls.Add(this.Title);
            this.titleArea.Dock = System.Windows.Forms.DockStyle.Top;
            this.titleArea.Location = new System.Drawing.Point(0, 0);
            this.titleArea.Margin = new System.Windows.Forms.Padding(0);
            this.titleArea.Name = "titleArea";
            this.titleArea.Size = new System.Drawing.Size(391, 25);
            this.titleArea.TabIndex = 1;
            // 
            // Title
            // 
            this.Title.AutoSize = true;
            this.Title.BackColor = System.Drawing.Color.Transparent;
            this.Title.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Title.ForeColor = System.Drawing.Color.Black;
            this.Title.Location = new System.Drawing.Point(3, 7);
            this.Title.Name = "Title";
            this.Title.Size = new System.Drawing.Size(32, 13);
            this.Title.TabIndex = 0;
            this.Title.Text = "Title";
            // 
            // listArea
            // 
            this.listArea.AllowDrop = true;
            this.listArea.AutoScroll = true;
            this.listArea.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.listArea.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listArea.Location = new System.Drawing.Point(0, 50);
            this.listArea.Margin = new System.Windows.Forms.Padding(0);
            this.listArea.Name = "listArea";
            this.listArea.Size = new System.Drawing.Size(391, 407);
            this.listArea.TabIndex = 2;
            this.listArea.DragOver += new System.Windows.Forms.DragEventHandler(this.OnDragOver);
            this.listArea.DragDrop += new System.Windows.Forms.DragEventHandler(this.OnDragDrop);
            this.listArea.DragEnter += new System.Windows.Forms.DragEventHandler(this.OnDragEnter);
            this.listArea.GiveFeedback += new System.Windows.Forms.GiveFeedbackEventHandler(this.OnDragFeedBack);
            this.listArea.DragLeave += new System.EventHandler(this.OnDragLeave);
            // 
            // toolTip
            // 
            this.toolTip.IsBalloon = true;
            this.toolTip.ShowAlways = true;
            this.toolTip.UseAnimation = false;
            this.toolTip.UseFading = false;
            // 
            // headerControl
            // 
            this.headerControl.Dock = System.Windows.Forms.DockStyle.Top;
            this.headerControl.Location = new System.Drawing.Point(0, 25);
            this.headerControl.Margin = new System.Windows.Forms.Padding(0);
            this.headerControl.Name = "headerControl";
            this.headerControl.Size = new System.Drawing.Size(391, 25);
            this.headerControl.TabIndex = 3;
            // 
            // notificationArea
            // 
            this.notificationArea.AutoSize = true;
            this.notificationArea.Dock = System.Windows.Forms.DockStyle.Top;
            this.notificationArea.Location = new System.Drawing.Point(0, 25);
            this.notificationArea.Margin = new System.Windows.Forms.Padding(0);
            this.notificationArea.Name = "notificationArea";
            this.notificationArea.Size = new System.Drawing.Size(391, 0);
            this.notificationArea.TabIndex = 4;
            // 
            // notificationHeader
            // 
            this.notificationHeader.Controls.Add(this.notificationTitleLabel);
            this.notificationHeader.Dock = System.Windows.Forms.DockStyle.Top;
            this.notificationHeader.Location = new System.Drawing.Point(0, 25);
            this.notificationHeader.Margin = new System.Windows.Forms.Padding(0);
            this.notificationHeader.Name = "notificationHeader";
            this.notificationHeader.Size = new System.Drawing.Size(391, 0);
            this.notificationHeader.TabIndex = 5;
            // 
            // notificationTitleLabel
            // 
            this.notificationTitleLabel.BackColor = System.Drawing.Color.Transparent;
            this.notificationTitleLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.notificationTitleLabel.ForeColor = System.Drawing.Color.Black;
            this.notificationTitleLabel.Location = new System.Drawing.Point(0, 0);
            this.notificationTitleLabel.Name = "notificationTitleLabel";
            this.notificationTitleLabel.Size = new System.Drawing.Size(391, 0);
            this.notificationTitleLabel.TabIndex = 0;
            this.notificationTitleLabel.Text = "label1";
            this.notificationTitleLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ListControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.Controls.Add(this.listArea);
            this.Controls.Add(this.headerControl);
            this.Controls.Add(this.notificationArea);
            this.Controls.Add(this.notificationHeader);
            this.Controls.Add(this.titleArea);
            this.DoubleBuffered = true;
            this.Name = "ListControl";
            this.Size = new System.Drawing.Size(391, 457);
            this.titleArea.ResumeLayout(false);
            this.titleArea.PerformLayout();
            this.notificationHeader.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        /// <summary>
        /// Holds the list rows as top-docked panels; Sort rearranges their child index order.
        /// </summary>
        private Panel listArea;
        public System.Windows.Forms.Label Title;
        private Panel titleArea;
        private System.Windows.Forms.ToolTip toolTip;
        private Panel headerControl;
        /// <summary>
        /// Holds the notification row panels and sizes itself to fit them.
        /// </summary>
        private Panel notificationArea;
        private Panel notificationHeader;
        private System.Windows.Forms.Label notificationTitleLabel;

        private System.ComponentModel.IContainer components;
    }
}
