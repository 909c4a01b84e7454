/*
 * Grid control that lists custom check items followed by PrerequisiteManager's prerequisites, one
 * row each. Start runs a worker thread. For each row the worker shows "in progress", then either
 * raises Check or reads the prerequisite's Status. It writes the result back through Invoke and
 * folds it into the overall Status, raises Finish on the UI thread at the end. Rows are matched by
 * position, so initRows and loop must list items in the same order. Start and Clear abort any
 * running worker first.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using PCS = SharpSetup.UI.Controls.PrerequisiteCheckStatus;

using SharpSetup.Properties;
using SharpSetup.Prerequisites.Base;
using System.Globalization;

namespace SharpSetup.UI.Controls
{
	[Description("Displays list of prerequisites that need to be checked prior to application installation."), ToolboxBitmap(typeof(SharpSetup.Icons.IconType), "checklist.bmp")]
	[ToolboxItem(true)]
	public partial class PrerequisiteList : UserControl
	{
		/// <summary>
		/// The single worker thread, replaced on every Start.
		/// </summary>
		Thread th;

		#region Row Class
		/// <summary>
		/// Bound to the grid. StatusLink is both the link text and the key the click handler
		/// compares against resource strings. Id and Message are kept in hidden columns.
		/// </summary>
		class Row
		{
			public Image Status
			{
				get;
				set;
			}

			public string Title
			{
				get;
				set;
			}

			public string StatusLink
			{
				get;
				set;
			}

			public string Id
			{
				get;
				set;
			}

			public string Message
			{
				get;
				set;
			}
		}
		#endregion

		/// <summary>
		/// Bound to the grid in Load. The worker changes rows only inside Invoke, because the
		/// binding updates the control.
		/// </summary>
		BindingList<Row> rows = new BindingList<Row>();
		Collection<PrerequisiteCheckItem> tests = new Collection<PrerequisiteCheckItem>();

		#region Constructor and Destructor
		public PrerequisiteList()
		{
			InitializeComponent();
			this.Disposed += new EventHandler(PrerequisiteList_Disposed);
		}

		/// <summary>
		/// A ThreadStateException from Abort is ignored so that Start, Clear and dispose can call
		/// this whatever the previous worker is doing.
		/// </summary>
		void AbortThread()
		{
			try
			{
				if (th != null)
					th.Abort();
			}
			catch (ThreadStateException) { }
		}

		/// <summary>
		/// Stops the worker so it no longer invokes into a disposed control.
		/// </summary>
		void PrerequisiteList_Disposed(object sender, EventArgs e)
		{
			AbortThread();
		}
		#endregion

		#region Public methods
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Collection<PrerequisiteCheckItem> CheckItems
		{
			get { return tests; }
		}
		#endregion

		#region Events
		/// <summary>
		/// Distinct keys into the component's Events list, one per event.
		/// </summary>
		object check = new object();
		object finish = new object();

		[Category("Prerequisites"), Description("Fired to check prerequisite"), Browsable(true)]
		public event EventHandler<PrerequisiteCheckEventArgs> Check
		{
			add { Events.AddHandler(check, value); }
			remove { Events.RemoveHandler(check, value); }
		}

		[Category("Prerequisites"), Description("Fired when checking is complete"), Browsable(true)]
		public event EventHandler<EventArgs> Finish
		{
			add { Events.AddHandler(finish, value); }
			remove { Events.RemoveHandler(finish, value); }
		}

		#endregion

		/// <summary>
		/// Unknown after Load, InProgress from Start, and the overall result once loop finishes.
		/// </summary>
		public PrerequisiteCheckStatus Status
		{
			get;
			private set;
		}

		/// <summary>
		/// Runs on the worker thread. One index i walks both lists, so with 2 check items and 3
		/// prerequisites the checks fill rows 0–1 and the prerequisites rows 2–4, as initRows laid
		/// them out.
		/// </summary>
		void loop()
		{
			PrerequisiteCheckStatus overall = PCS.Ok;
			int i = 0;
			foreach (var titem in CheckItems)
			{
				// Invoke is synchronous, so the delegate reads i before the increment below
				// changes it.
				this.Invoke((MethodInvoker)delegate
				{
					rows[i].Status = PrerequisiteList.statusToImage(PCS.InProgress);
					rows[i].StatusLink = PrerequisiteList.statusToString(PCS.InProgress);
					rows.ResetItem(i);
				});
				Application.DoEvents();
				Thread.Sleep(100);

				var args = new PrerequisiteCheckEventArgs();
				// Unknown is the default, so a check with no handler, or one that leaves Status
				// unset, shows Unknown and does not change the overall result.
				args.Status = PCS.Unknown;
				args.Id = titem.Id;
				// Check handlers run on this worker thread, not the UI thread.
				EventHandler<PrerequisiteCheckEventArgs> ev = (EventHandler<PrerequisiteCheckEventArgs>)Events[check];
				if (ev != null)
					ev(this, args);

				// Error wins over everything and Warning only replaces Ok. For example, Ok,
				// Warning, Ok gives Warning, while Warning, Error, Warning gives Error.
				if (args.Status == PCS.Error)
					overall = PCS.Error;
				else if (args.Status == PCS.Warning && overall != PCS.Error)
					overall = PCS.Warning;

				this.Invoke((MethodInvoker)delegate
				{
					rows[i].Status = PrerequisiteList.statusToImage(args.Status);
					rows[i].StatusLink = statusToString(args.Status);
					rows[i].Message = args.Message;
					rows.ResetItem(i);
				});
				Application.DoEvents();

				i++;
			}

			foreach (var prereq in PrerequisiteManager.Instance.Prerequisites)
			{
				this.Invoke((MethodInvoker)delegate
				{
					rows[i].Status = PrerequisiteList.statusToImage(PCS.InProgress);
					rows[i].StatusLink = PrerequisiteList.statusToString(PCS.InProgress);
					rows.ResetItem(i);
				});
				Application.DoEvents();
				Thread.Sleep(100);

				PrerequisiteStatus status;
				try
				{
					status = prereq.Status;
				}
				catch (Exception e)
				{
					// An exception from Status turns into a CannotBeInstalled row with the
					// exception message, so one bad prerequisite shows Error instead of ending the
					// worker.
					status = new PrerequisiteStatus() { Type = PrerequisiteStatusType.CannotBeInstalled, Description = e.Message };
				}
				if (PrerequisiteList.toStatus(status.Type) == PCS.Error)
					overall = PCS.Error;
				else if (PrerequisiteList.toStatus(status.Type) == PCS.Warning && overall != PCS.Error)
					overall = PCS.Warning;

				this.Invoke((MethodInvoker)delegate
				{
					rows[i].Status = PrerequisiteList.statusToImage(toStatus(status.Type));
					rows[i].StatusLink = statusToString(toStatus(status.Type));
					rows[i].Message = status.Description;
					rows.ResetItem(i);
				});
				Application.DoEvents();
				i++;
			}

			this.Status = overall;

			// Finish is raised through Invoke so its handlers run on the UI thread after Status is
			// set.
			EventHandler<EventArgs> eh = (EventHandler<EventArgs>)Events[finish];
			if (eh != null)
				this.Invoke(eh, new object[] { this, new EventArgs() });
		}

		/// <summary>
		/// AlreadyInstalled and InstallationNotNeeded map to Ok, CannotBeInstalled to Error and
		/// WillBeInstalled to Warning. Anything else maps to Unknown.
		/// </summary>
		static PrerequisiteCheckStatus toStatus(PrerequisiteStatusType type)
		{
			switch (type)
			{
				case PrerequisiteStatusType.AlreadyInstalled:
				case PrerequisiteStatusType.InstallationNotNeeded:
					return PCS.Ok;
				case PrerequisiteStatusType.CannotBeInstalled:
					return PCS.Error;
				case PrerequisiteStatusType.WillBeInstalled:
					return PCS.Warning;
				default:
					return PCS.Unknown;
			}
		}

		/// <summary>
		/// These texts also act as identifiers in dgvMain_CellContentClick, so the PL_ status
		/// resource strings must differ from each other for the right icon to be chosen.
		/// </summary>
		static string statusToString(PCS sts)
		{
			switch (sts)
			{
				case PCS.Unknown:
					return SharpSetup.Properties.Resources.PL_Unknown;
				case PCS.InProgress:
					return SharpSetup.Properties.Resources.PL_InProgress;
				case PCS.Ok:
					return SharpSetup.Properties.Resources.PL_Ok;
				case PCS.Warning:
					return SharpSetup.Properties.Resources.PL_Warning;
				case PCS.Error:
					return SharpSetup.Properties.Resources.PL_Error;
				default:
					throw new ArgumentException("Unknown TestStatus");
			}
		}

		/// <summary>
		/// Builds a new 16×16 bitmap on every call.
		/// </summary>
		static Image statusToImage(PCS sts)
		{
			Size size = new Size(16, 16);

			switch (sts)
			{
				case PCS.Unknown:
					return new Icon(Resources.Blank, size).ToBitmap();
				case PCS.InProgress:
					return new Icon(Resources.InProgress, size).ToBitmap();
				case PCS.Ok:
					return new Icon(Resources.Ok, size).ToBitmap();
				case PCS.Warning:
					return new Icon(Resources.Warning, size).ToBitmap();
				case PCS.Error:
					return new Icon(Resources.Error, size).ToBitmap();
				default:
					throw new ArgumentException("Unknown TestStatus");
			}
		}



		/// <summary>
		/// Rebuilds every row as a blank entry, check items first and then prerequisites, in the
		/// order loop expects.
		/// </summary>
		void initRows()
		{
			rows.Clear();
			foreach (var titem in CheckItems)
				rows.Add(new Row()
				{
					Status = new Icon(Resources.Blank, new Size(26, 26)).ToBitmap(),
					StatusLink = "",
					Title = titem.Title, 
					Id = titem.Id
				});

			foreach (IPrerequisite prereq in PrerequisiteManager.Instance.Prerequisites)
			{
				rows.Add(new Row()
				{
					Status = new Icon(Resources.Blank, new Size(26, 26)).ToBitmap(),
					StatusLink = "",
					Title = prereq.Name,
					Id = prereq.Id
				});
			}
		}

		/// <summary>
		/// Copying the caller's cultures makes resource strings looked up on the worker thread
		/// match the UI's language.
		/// </summary>
		public void Start()
		{
			AbortThread();
			this.Status = PCS.InProgress;
			th = new Thread(loop);
			th.CurrentCulture = Thread.CurrentThread.CurrentCulture;
			th.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
			th.Start();
		}

		/// <summary>
		/// Resets the rows but leaves Status unchanged.
		/// </summary>
		public void Clear()
		{
			AbortThread();
			initRows();
		}

		/// <summary>
		/// The grid generates columns from Row's properties. A link column bound to StatusLink is
		/// added, and the generated StatusLink, Id and Message columns are hidden.
		/// </summary>
		private void PrerequisiteList_Load(object sender, EventArgs e)
		{
			initRows();
			dgvMain.DataSource = rows;

			DataGridViewLinkColumn dgvlink = new DataGridViewLinkColumn();
			dgvlink.DataPropertyName = "StatusLink";
			dgvlink.HeaderText = Resources.PL_Result;
			dgvlink.MinimumWidth = 80;
			dgvMain.Columns.Add(dgvlink);

			foreach (DataGridViewColumn c in dgvMain.Columns)
			{
				if (c.DataPropertyName == "Status")
				{
					c.HeaderText = Resources.PL_Image;
					c.Width = 40;
				}
				if (c.DataPropertyName == "Title")
				{
					c.HeaderText = Resources.PL_Rule;
					c.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
				}

				if (c.DataPropertyName == "StatusLink" && !(c is DataGridViewLinkColumn))
					c.Visible = false;
				if (c.DataPropertyName == "Id" || c.DataPropertyName == "Message")
					c.Visible = false;
			}
			this.Status = PCS.Unknown;
			this.PerformLayout();
		}



		private void dgvMain_CellContentClick(object sender, DataGridViewCellEventArgs e)
		{
			// While a row is still being checked, the message is replaced by PL_CheckInProgress
			// formatted with the row's title.
			string desc = rows[e.RowIndex].Message;
			if (rows[e.RowIndex].StatusLink == Resources.PL_InProgress)
				desc = string.Format(CultureInfo.CurrentCulture,
					Resources.PL_CheckInProgress, rows[e.RowIndex].Title);

			MessageBoxIcon icon = MessageBoxIcon.None;
			// The icon is picked by comparing the link text with each status resource string; a
			// blank row keeps no icon.
			if (rows[e.RowIndex].StatusLink == Resources.PL_Error)
				icon = MessageBoxIcon.Hand;
			else if (rows[e.RowIndex].StatusLink == Resources.PL_InProgress)
				icon = MessageBoxIcon.Question;
			else if (rows[e.RowIndex].StatusLink == Resources.PL_Warning)
				icon = MessageBoxIcon.Exclamation;
			else if (rows[e.RowIndex].StatusLink == Resources.PL_Ok)
				icon = MessageBoxIcon.Asterisk;

			MessageBoxHelper.Show(this, desc, rows[e.RowIndex].StatusLink,
				MessageBoxButtons.OK, icon, MessageBoxDefaultButton.Button1);
		}
	}
}
