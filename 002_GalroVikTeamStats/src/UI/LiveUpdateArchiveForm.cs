/*
 * Shows the archive of downloadable leagues as a checkable tree and collects the chosen league ids
 * into SelectedLeagueList. Once the form is shown, a worker thread fetches the list if a local
 * copy or a connection is available. It passes the TreeNode array to ShowTree on the UI thread
 * through mArchiveNodes; otherwise the info box reports no connection. Checking a node cascades to
 * its subtree, mCheckedCount tracks checked leaves for the count label, and SetTripleCheckState
 * marks partly checked groups with a leading asterisk. Download walks the tree and adds the
 * integer Tag of each checked node below the roots.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.Threading;
using GalroVik.TeamStats.Controls;
using GalroVik.TeamStats.Core;
using GalroVik.TeamStats.LiveUpdate;
using GalroVik.TeamStats.Util;

namespace GalroVik.TeamStats.UI {
	/// <summary>
	/// Summary description for LiveUpdateArchiveForm.
	/// </summary>
	public class LiveUpdateArchiveForm: Form {
		#region enums
		/// <summary>
		/// Aggregate state of a subtree: all leaves checked, some checked, or none checked.
		/// </summary>
		private enum CheckState {
			Fully,
			Partly,
			None
		}
		#endregion
		
		#region variables

		private Label mLabelLeagueCount;
		private TextBox mTextBoxInfo;
		private TreeView mTreeView;

		/// <summary>
		/// Filled only when Download is clicked while the tree is visible. After Cancel, or before
		/// the list has loaded, it stays empty.
		/// </summary>
		private IList mSelectedLeagueList = new ArrayList();
		/// <summary>
		/// Written by the worker thread before the Invoke that runs ShowTree, which reads it on the
		/// UI thread.
		/// </summary>
		private TreeNode[] mArchiveNodes;
		/// <summary>
		/// Number of checked leaf nodes shown in mLabelLeagueCount; group nodes are not counted.
		/// </summary>
		private int mCheckedCount = 0;
	
		#endregion
		
		#region constructors
		public LiveUpdateArchiveForm() {
			// Required for Windows Form Designer support
			InitializeComponent();
		}
		#endregion

		#region properties
		public IList SelectedLeagueList {
			get { return mSelectedLeagueList; }
		}
		#endregion

		#region methods
		/// <summary>
		/// Create component "tree"
		/// </summary>
		private void InitializeComponent() {
			// find the visible area of the desktop
			Rectangle appBounds = Screen.PrimaryScreen.WorkingArea;

			#region Create components
			Label labelHeader = new Label();
			mLabelLeagueCount = new Label();
			mTextBoxInfo = new TextBox();
			mTreeView = new TreeView();
			Button buttonDownload = new Button();
			Button buttonCancel = new Button();
			#endregion

			#region Connect components to form
			labelHeader.Parent = this;
			mLabelLeagueCount.Parent = this;
			mTextBoxInfo.Parent = this;
			mTreeView.Parent = this;
			buttonDownload.Parent = this;
			buttonCancel.Parent = this;
			#endregion

			labelHeader.Bounds = new Rectangle(8, 4, 224, 15);
			labelHeader.Font = new Font("Tahoma", 8, FontStyle.Regular);
			labelHeader.Text = Language.GetString("liveupdatearchiveform", "selectleagueslabel");

			mLabelLeagueCount.Bounds = new Rectangle(8, 19, 224, 15);
			mLabelLeagueCount.Font = new Font("Tahoma", 8, FontStyle.Regular);
			mLabelLeagueCount.Text = string.Format(Language.GetString("liveupdatearchiveform", "leaguecountlabel"), 0);

			mTextBoxInfo.Bounds = new Rectangle(8, 40, 224, appBounds.Height - 84);
			mTextBoxInfo.Multiline = true;
			mTextBoxInfo.Text = Language.GetString("liveupdatearchiveform", "downloadinglist");

			mTreeView.CheckBoxes = true;
			mTreeView.Bounds = new Rectangle(8, 40, 224, appBounds.Height - 84);
			mTreeView.Visible = false;
			mTreeView.AfterCheck+=new TreeViewEventHandler(TreeView_AfterCheck);

			buttonDownload.Bounds= new Rectangle(8, appBounds.Height - 34, 100, 20);
			buttonDownload.Font = MainForm.cButtonFont;
			buttonDownload.Text = Language.GetString("liveupdatearchiveform", "download");
			buttonDownload.DialogResult = DialogResult.OK;
			buttonDownload.Click+=new EventHandler(ButtonDownload_Click);

			buttonCancel.Bounds = new Rectangle(116, appBounds.Height - 34, 60, 20);
			buttonCancel.Font = MainForm.cButtonFont;
			buttonCancel.Text = Language.GetString("liveupdatearchiveform", "cancel");
			buttonCancel.DialogResult = DialogResult.Cancel;

			this.Text = Language.GetString("liveupdatearchiveform", "title");
		}

		/// <summary>
		/// The list is fetched on a worker thread so the form can show and stay responsive while
		/// downloading. It starts once the form is shown, when the form's Invoke calls reach the UI
		/// thread.
		/// </summary>
		protected override void OnShown(EventArgs e) {
			base.OnShown(e);
			Thread thread = new Thread(new ThreadStart(LoadLeagueList));
			thread.Start();
		}

		/// <summary>
		/// Runs on the worker thread; both paths reach the controls through Invoke.
		/// </summary>
		private void LoadLeagueList() {
			LeagueListManager listManager = new LeagueListManager();
			ConnectionTester  connectionTester = new ConnectionTester();

			try {
				if (listManager.IsLocalArchiveListAvailable() || connectionTester.IsConnectionAvailable()) {		
					ArrayList leagueList = (ArrayList)listManager.GetArchiveList();

					// Every item must be a TreeNode or ToArray throws, and the catch then shows
					// the no-connection text.
					mArchiveNodes = (TreeNode[])leagueList.ToArray(typeof(TreeNode));

					// Invoke blocks the worker until ShowTree has finished on the UI thread.
					this.Invoke(new EventHandler(ShowTree));
				} else {
					mTextBoxInfo.Invoke(new EventHandler(SetTextNoConnection));
				}
			} catch (Exception) {
				// A list that cannot be had or read shows as no connection; a form closed
				// meanwhile shows nothing.
				Utils.InvokeIfOpen(mTextBoxInfo, new EventHandler(SetTextNoConnection));
			}
		}

		/// <summary>
		/// Runs on the UI thread: a control first shown from the worker thread gets its window there
		/// and is never painted.
		/// </summary>
		private void ShowTree(object sender, EventArgs e) {
			mTreeView.Nodes.AddRange(mArchiveNodes);

			mTextBoxInfo.Visible = false;
			mTreeView.Visible = true;
		}

		private void TreeView_AfterCheck(object sender, TreeViewEventArgs e) {
			// Checks made in code (by CheckAllChildNodes and SetTripleCheckState) arrive with
			// Action Unknown. They therefore do not cascade or recount, though the label below is
			// still refreshed.
			if (e.Action != TreeViewAction.Unknown) {
				if (e.Node.Nodes.Count > 0) {
					CheckAllChildNodes(e.Node, e.Node.Checked);
				} else {
					mCheckedCount += e.Node.Checked ? 1 : -1;
				}

				TreeNode checkedNode;
				// Climbs to the root of the clicked node so the group states of its whole
				// top-level branch are recomputed.
				for (checkedNode = e.Node; checkedNode.Parent != null; checkedNode = checkedNode.Parent) ;

				SetTripleCheckState(checkedNode);
			}
			mLabelLeagueCount.Text = string.Format(Language.GetString("liveupdatearchiveform", "leaguecountlabel"), mCheckedCount);
		}

		private void CheckAllChildNodes(TreeNode treeNode, bool newChecked) {
			foreach (TreeNode node in treeNode.Nodes) {
				// Only real changes are counted: unchecked to checked adds one, checked to
				// unchecked removes one, and an unchanged leaf leaves the count alone.
				bool oldChecked = node.Checked;
				node.Checked = newChecked;
				if (node.Nodes.Count > 0) {
					// If the current node has child nodes, call the CheckAllChildsNodes method recursively.
					CheckAllChildNodes(node, newChecked);
				} else {
					// count checkboxes
					if (oldChecked && !newChecked) {
						mCheckedCount--;
					}

					if (!oldChecked) {
						if (newChecked) {
							mCheckedCount++;
						}
					}
				}
			}
		}

		/// <summary>
		/// Post-order: children are resolved first. A group is Fully only if every child is Fully,
		/// None only if every child is None, and Partly otherwise. For example, children Fully and
		/// None give Partly, and so do children Fully and Partly.
		/// </summary>
		private CheckState SetTripleCheckState(TreeNode node) {
			CheckState nodeState;
			if (node.Nodes.Count > 0) {
				int checkedCount = 0;
				int nonCheckedCount = 0;
				CheckState childState;

				foreach (TreeNode childNode in node.Nodes) {
					childState = this.SetTripleCheckState(childNode);
					checkedCount += childState == CheckState.Fully ? 1 : 0;
					nonCheckedCount += childState == CheckState.None ? 1 : 0;
				}
				if (checkedCount == node.Nodes.Count) {
					nodeState = CheckState.Fully;
				} else if (nonCheckedCount == node.Nodes.Count) {
					nodeState = CheckState.None;
				} else {
					nodeState = CheckState.Partly;
				}
			} else {
				nodeState = node.Checked ? CheckState.Fully : CheckState.None;
			}

			switch (nodeState) {
				case CheckState.None:
					node.Checked = false;
					// Removing the asterisk whenever the state leaves Partly keeps prefixes from
					// stacking.
					if (node.Text.StartsWith("*")) {
						node.Text = node.Text.Substring(1);
					}
					break;
				case CheckState.Partly:
					// A checkbox has only two states, so a partly checked group shows as unchecked
					// and is marked with the asterisk instead.
					node.Checked = false;

					if (!node.Text.StartsWith("*")) {
						node.Text = "*" + node.Text;
					}
					break;
				case CheckState.Fully:
					node.Checked = true;

					if (node.Text.StartsWith("*")) {
						node.Text = node.Text.Substring(1);
					}
					break;
			}

			return nodeState;
		}

		private void ButtonDownload_Click(object sender, EventArgs e) {
			// Before the list has loaded, the tree is hidden and empty, so nothing is picked.
			if (mTreeView.Visible) {
				foreach (TreeNode node in mTreeView.Nodes) {
					PickSelectedLeagues(node);
				}
			}	
		}

		private void PickSelectedLeagues(TreeNode node) {
			// Starts at the children of each root, so root nodes are never added. Every checked
			// child with a Tag is unboxed as an int, and the recursion continues under each child.
			foreach (TreeNode n in node.Nodes) {
				if (n.Tag != null && n.Checked) {
					mSelectedLeagueList.Add((int)n.Tag);
				}
				this.PickSelectedLeagues(n);
			}
		}

		private void SetTextNoConnection(object sender, EventArgs e) {
			mTextBoxInfo.Text = Language.GetString("liveupdatearchiveform", "noconnection");
		}

		#endregion
	}
}
