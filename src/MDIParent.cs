/*
 * Runs the main MDI window of a client that drives force and position tests. It opens, saves,
 * converts and reports on test and statistics documents, and keeps a TCP link to the TMS on a
 * BackgroundWorker thread. UI handlers never touch the socket: they append SendCommand objects to
 * SendCommandQueue, and MainCommunication sends them, reads replies and, while a test runs, reads
 * streamed sample frames. Results go into lock-guarded properties and five SpecialTable buffers,
 * whose setters and growth events call ReportProgress, so ProgressChanged applies them on the UI
 * thread to the State window and to stateForm.OwnerDocument. Blocking queries such as
 * GetForceSensor and GetManualV wait until the loop signals SynchroImmediateAnswer.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Threading;


namespace RalneLio
{
	/// <summary>
	/// Hosts Child and ChildStats windows as MDI children (IsMdiContainer is set in
	/// InitializeComponent), and also owns all communication state, so each instance keeps its own
	/// socket and sample tables.
	/// </summary>
	public class MDIParent : Form
	{
		/// <summary>
		/// Status window shared with the handlers. Its OwnerDocument is the document bound to the
		/// running operation; the start, tare and calibration handlers return early while it is
		/// set, and MainTest writes samples through it.
		/// </summary>
		public State stateForm;

		/// <summary>
		/// Runs the communication loop; every change the loop makes reaches the UI through its
		/// ReportProgress, either as a string tag with percentage 0 or as a table event with codes
		/// 10 to 50.
		/// </summary>
		private BackgroundWorker _backgroundComm = new BackgroundWorker();
		/// <summary>
		/// One document reused by the tare and calibration dialogs; it becomes OwnerDocument while
		/// either of them runs.
		/// </summary>
		private VirtualDocument _virtualDocumentTemp = new VirtualDocument();

		private IContainer components = null;
		/// <summary>
		/// Counter for the names of new windows, shared by test and statistics windows, so the
		/// first window is named "1", the next "2", whatever its kind.
		/// </summary>
		private int childFormNumber = 1;
		/// <summary>
		/// Replaced by InitSocket on every connection attempt; only the communication thread uses
		/// it.
		/// </summary>
		private Socket _socket = null;
		/// <summary>
		/// Milliseconds, compared with Environment.TickCount differences: in request mode 5000 ms
		/// of silence triggers a state poll, and in streaming mode 5000 ms without a frame raises a
		/// TIMEOUT error.
		/// </summary>
		private const int _keepAliveLimit = 5000;
		private object _connectionStateLock = new object();
		private ConnectionStates _connectionState;
		/// <summary>
		/// TickCount of the last send, or of the last streamed frame received; the keep-alive
		/// checks measure from it.
		/// </summary>
		private int _keepAliveSend = 0;
		/// <summary>
		/// Frames counted in the AFTERORDER phase; when it reaches _countAfterOrderLimit, MainTest
		/// clears the tables and moves on to PRELOAD or TEST.
		/// </summary>
		private int _countAfterOrder = 0;
		private const int _countAfterOrderLimit = 55;
		private object _lastErrorLock = new object();
		private LastErrors _lastError;
		/// <summary>
		/// NOTHING means request/response mode. Any other value means the TMS is streaming
		/// DATASTREAM frames and the loop only reads them, sending just HOLDOFF, TIMEOUTOFF or
		/// STOP.
		/// </summary>
		private WaitForRespondes _waitForResponde = WaitForRespondes.NOTHING;
		/// <summary>
		/// The last frames sent and received are kept only for the diagnostic line written when
		/// LastError is set to an error.
		/// </summary>
		private SendCommand _lastSend = null;
		private ReceiveCommand _lastReceive = null;
		/// <summary>
		/// Filled by the UI thread and the public command methods, and drained in order by the
		/// communication loop.
		/// </summary>
		private SynchronizedCollection<SendCommand> _sendCommandQueue = new SynchronizedCollection<SendCommand>();
		/// <summary>
		/// Each value shared between the loop and the UI from here on is paired with its own lock
		/// object, which its property takes.
		/// </summary>
		private TestFases _testFase = TestFases.NONE;
		private object _testFaseLock = new object();
		private TestSpecialFases _testSpecialFase = TestSpecialFases.NONE;
		private object _testSpecialFaseLock = new object();
		private object _stateLock = new object();
		private int _state;
		private object _positionLock = new object();
		private double _position;
		private object _forceLock = new object();
		private double _force;
		/// <summary>
		/// The manual speeds have no lock; the loop writes them from a MANUALV reply before it
		/// signals the waiter in GetManualV, which then reads them.
		/// </summary>
		private double _manualVNormal;
		private double _manualVMax;
		private int _cyclicPoint = 0;
		private object _cyclicPointLock = new object();
		private int _nCycle = 0;
		private object _nCycleLock = new object();

		/// <summary>
		/// Set from FBRIDGE replies; ReceiveResponde passes it to ReceiveCommand to decode frames,
		/// and most command builders pass it to SendCommand.
		/// </summary>
		private CommandDef.ForceSensor _forceSensor = CommandDef.ForceSensor.NONE;
		private object _forceSensorLock = new object();
		/// <summary>
		/// Five sample buffers with the same dimensions, one per quantity. Their TableGrow events
		/// are hooked in DoWorkComm, and each handler forwards the event to the UI with its own
		/// progress code.
		/// </summary>
		private SpecialTable<double> _tablePosition = new SpecialTable<double>( CommandDef.NBUFFBUFF , CommandDef.BUFFSIZE1S );
		private SpecialTable<double> _tableExtens = new SpecialTable<double>(CommandDef.NBUFFBUFF , CommandDef.BUFFSIZE1S);
		private SpecialTable<double> _tableForce = new SpecialTable<double>(CommandDef.NBUFFBUFF , CommandDef.BUFFSIZE1S);
		private SpecialTable<double> _tableStress = new SpecialTable<double>(CommandDef.NBUFFBUFF , CommandDef.BUFFSIZE1S);
		private SpecialTable<double> _tableTime = new SpecialTable<double>(CommandDef.NBUFFBUFF , CommandDef.BUFFSIZE1S);

		/// <summary>
		/// The state window must exist before the worker starts, because the progress handlers and
		/// the State setter dereference stateForm on the first report.
		/// </summary>
		void CreateMDIParent()
		{
			stateForm = new State();
			// Creates the window handle now, although the form stays hidden until the View menu
			// toggles it.
			stateForm.CreateControl();
			_backgroundComm.WorkerReportsProgress = true;
			_backgroundComm.DoWork += this.DoWorkComm;
			_backgroundComm.ProgressChanged += this._backgroundComm_ProgressChanged;
			// Started from the constructor on the UI thread, so ProgressChanged is raised through
			// that thread's synchronization context.
			_backgroundComm.RunWorkerAsync();
		}

		/// <summary>
		/// Runs on the worker thread. The table events are hooked here, so the worker subscribes
		/// itself and the tables grow inside MainTest on this thread.
		/// </summary>
		void DoWorkComm(object sender, DoWorkEventArgs ea)
		{
			TablePosition.TableGrow += Table_TableGrowPosition10;
			TableForce.TableGrow += Table_TableGrowForce20;
			TableTime.TableGrow += Table_TableGrowTime30;
			TableExtens.TableGrow += Table_TableGrowExtens40;
			TableStress.TableGrow += Table_TableGrowStress50;
			// Each MainCommunication call does one step: a connection attempt, one command, one
			// poll or one frame.
			while (!_backgroundComm.CancellationPending)
			{
				MainCommunication();
			}
		}

		/// <summary>
		/// InitializeComponent must run first, because CreateMDIParent and the activation handlers
		/// use the menu items it creates.
		/// </summary>
		public MDIParent()
		{
			InitializeComponent();
			CreateMDIParent();
			// Raises MdiChildActivate with no active child, so the handler wired in
			// InitializeComponent disables every item that needs a window or a connection.
			OnMdiChildActivate(new EventArgs());
		}

		~MDIParent()
		{
		}

		void MDIParent_FormClosed(object sender, FormClosedEventArgs e)
		{
		}

		protected void Save_Custom()
		{
		}

		protected void Open_Custom()
		{
		}

		/// <summary>
		/// Writes the document in binary form and returns true only when it is fully written. A
		/// cancelled dialog, a file that cannot be opened or a serialization failure returns false,
		/// and in that case FilePath keeps its old value.
		/// </summary>
		public bool Save( MDIDocument doc , bool bSaveAs )
		{
			SaveFileDialog _saveFileDialog = new System.Windows.Forms.SaveFileDialog();
			// A document without a stored path, or Save As, goes through the dialog. Otherwise the
			// stored path is placed in FileName and reused without asking.
			if (doc.FilePath == "" || bSaveAs)
			{
				_saveFileDialog.Filter = "Text Files (*.ttest)|*.ttest|All Files (*.*)|*.*";
				_saveFileDialog.FilterIndex = 1;
				if (_saveFileDialog.ShowDialog(this) != DialogResult.OK) return false;
			}
			else _saveFileDialog.FileName = doc.FilePath;
			Stream _streamSaveFile;
			// OpenFile opens the file named in FileName, creating or overwriting it, whether that
			// name came from the dialog or from the stored path.
			if ((_streamSaveFile = _saveFileDialog.OpenFile()) != null)
			{
				try
				{
					BinaryFormatter _binaryFormatter = new BinaryFormatter();
					_binaryFormatter.Serialize(_streamSaveFile, doc);
					// Closed here, so that a failed last write counts as a failed save.
					_streamSaveFile.Close();
					// The path is stored only after the close has succeeded, so a failed save does
					// not point the document at a half-written file.
					doc.FilePath = _saveFileDialog.FileName;
					Save_Custom();
				}
				catch
				{
					MessageBox.Show("Zapis do pliku nie powiódł się.", "Błąd podczas operacji plikowej", MessageBoxButtons.OK, MessageBoxIcon.Error);
					return false;
				}
				finally
				{
					// After a failed write the stream still holds data it cannot write, so this close
					// fails once more; the failure has already been reported.
					try { _streamSaveFile.Close(); } catch (IOException) { }
				}
				return true;
			}
			else
			{
				MessageBox.Show("Zapis do pliku nie powiódł się.", "Błąd otwarcia pliku", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
		}

		/// <summary>
		/// Same flow as Save, but the document is written as XML of type DocumentStats to a .tstat
		/// file.
		/// </summary>
		public bool SaveStats(MDIDocument doc , bool bSaveAs)
		{
			SaveFileDialog _saveFileDialog = new System.Windows.Forms.SaveFileDialog();
			if (doc.FilePath == "" || bSaveAs)
			{
				_saveFileDialog.Filter = "Text Files (*.tstat)|*.tstat|All Files (*.*)|*.*";
				_saveFileDialog.FilterIndex = 1;
				if (_saveFileDialog.ShowDialog(this) != DialogResult.OK) return false;
			}
			else _saveFileDialog.FileName = doc.FilePath;
			Stream _streamSaveFile;
			if ((_streamSaveFile = _saveFileDialog.OpenFile()) != null)
			{
				// A document that is not a DocumentStats fails on the cast below and ends in the
				// catch as a failed save. FillListForSerialization runs before XmlSerializer
				// writes the object.
				try
				{
					(doc as DocumentStats).FillListForSerialization();
					XmlSerializer xmlSerializer = new XmlSerializer(typeof(DocumentStats));
					xmlSerializer.Serialize(_streamSaveFile, doc);
					_streamSaveFile.Close();
					doc.FilePath = _saveFileDialog.FileName;
					Save_Custom();
				}
				catch
				{
					MessageBox.Show("Zapis do pliku nie powiódł się.", "Błąd podczas operacji plikowej", MessageBoxButtons.OK, MessageBoxIcon.Error);
					return false;
				}
				finally
				{
					// After a failed write the stream still holds data it cannot write, so this close
					// fails once more; the failure has already been reported.
					try { _streamSaveFile.Close(); } catch (IOException) { }
				}
				return true;
			}
			else
			{
				MessageBox.Show("Zapis do pliku nie powiódł się.", "Błąd otwarcia pliku", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
		}

		/// <summary>
		/// Opens an empty test window.
		/// </summary>
		void CreateNewForm(object sender, EventArgs e)
		{
			Child ChildForm = new Child();
			ChildForm.MdiParent = this;
			// Post-increment: the window takes the current counter value and the next window gets
			// the value after it.
			ChildForm.UserDocument.Name = (childFormNumber++).ToString();

			ChildForm.Show();
		}

		/// <summary>
		/// Opens an empty statistics window and names it from the same shared counter.
		/// </summary>
		void toolStripMenuItem_NewStats_Click(object sender, EventArgs e)
		{
			ChildStats ChildForm = new ChildStats();
			ChildForm.MdiParent = this;
			ChildForm.Document.Name = (childFormNumber++).ToString();

			ChildForm.Show();
		}

		/// <summary>
		/// Depth first: the subfolders of each folder are searched before that folder's own .ttest
		/// files are appended, so deeper files come first in the list.
		/// </summary>
		void FindFile( DirectoryInfo[] dis , List<FileInfo> filelist)
		{
			foreach(DirectoryInfo di in dis)
			{
				// An exception from reading a folder is not caught here and ends the whole search.
				DirectoryInfo[] dis2 = di.GetDirectories();
				if (dis2.Length > 0) FindFile(dis2, filelist);

				FileInfo[] fis = di.GetFiles("*.ttest");
				filelist.AddRange(fis);
			}
		}

		/// <summary>
		/// Reads every .ttest file under a chosen folder, with DocumentBinder mapping the stored
		/// types, and writes each one back in place with a plain BinaryFormatter.
		/// </summary>
		void ConvertFile()
		{
			FolderBrowserDialog _folderBrowserDialog = new FolderBrowserDialog();
			if (_folderBrowserDialog.ShowDialog() == DialogResult.OK)
			{
				DirectoryInfo[] dinfo = new DirectoryInfo[] { new DirectoryInfo(_folderBrowserDialog.SelectedPath) };
				List<FileInfo> myfiles = new List<FileInfo>();
				FindFile(dinfo, myfiles);

				foreach( FileInfo fi in myfiles )
				{
					Stream file = null;
					try
					{
						file = fi.OpenRead();
						Document doc = null;
						if (file != null)
						{
							BinaryFormatter _binaryFormatter = new BinaryFormatter();
							// Same binder as OpenFile, so files readable there are readable here.
							_binaryFormatter.Binder = new DocumentBinder();
							doc = (Document)_binaryFormatter.Deserialize(file);
							file.Close();

							// The read stream is closed just before, and the same path is then
							// opened for writing.
							file = fi.OpenWrite();
							_binaryFormatter = new BinaryFormatter();
							_binaryFormatter.Serialize(file, doc);
							file.Close();
						}
					}
					catch
					{
						// A file that cannot be read or written is skipped, and the remaining
						// files are still processed.
						continue;
					}
					finally
					{
						try { if ( file != null ) file.Close(); } catch (IOException) { }
					}
				}
			}

		}

		/// <summary>
		/// Loads a .tstat file into a new statistics window. The window is shown only when
		/// deserialization succeeds; otherwise an error box appears.
		/// </summary>
		void OpenStats(object sender, EventArgs e)
		{
			ChildStats _childForm = new ChildStats();
			_childForm.MdiParent = this;
			OpenFileDialog _openFileDialog = new OpenFileDialog();
			_openFileDialog.Filter = "Text Files (*.tstat)|*.tstat|All Files (*.*)|*.*";
			_openFileDialog.FilterIndex = 1;
			if (_openFileDialog.ShowDialog(this) == DialogResult.OK)
			{
				Stream file;
				if ((file = _openFileDialog.OpenFile()) != null)
				{
					try
					{
						XmlSerializer xmlSerializer = new XmlSerializer(typeof(DocumentStats));
						// The order of the next steps matters: the document is attached first,
						// then its path is stored, AddFileAfterDeserialize runs, and IsSaved is
						// set last so the loaded document starts as unmodified.
						DocumentStats doc = (DocumentStats)xmlSerializer.Deserialize(file);
						_childForm.Document = doc;
						_childForm.UserDocument.FilePath = _openFileDialog.FileName;
						_childForm.AddFileAfterDeserialize();
						doc.IsSaved = true;
						Open_Custom();
						_childForm.Show();
					}
					catch (SerializationException)
					{
						// A SerializationException is reported as an invalid file; every other
						// exception is reported as a file error.
						MessageBox.Show("Odczyt z pliku nie powiódł się.", "Nieprawidłowy plik", MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
					catch
					{
						MessageBox.Show("Odczyt z pliku nie powiódł się.", "Błąd podczas operacji plikowej", MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
					finally
					{
						file.Close();
					}
				}
				else MessageBox.Show(this, "Odczyt z pliku nie powiódł się.", "Błąd otwarcia pliku", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Loads a .ttest test file into a new test window, with DocumentBinder mapping the stored
		/// types during deserialization.
		/// </summary>
		void OpenFile(object sender, EventArgs e)
		{
			Child _childForm = new Child();
			_childForm.MdiParent = this;
			OpenFileDialog _openFileDialog = new OpenFileDialog();
			_openFileDialog.Filter = "Text Files (*.ttest)|*.ttest|All Files (*.*)|*.*";
			_openFileDialog.FilterIndex = 1;
			if (_openFileDialog.ShowDialog(this) == DialogResult.OK)
			{
				Stream file;
				if ((file = _openFileDialog.OpenFile()) != null)
				{
					try
					{
						BinaryFormatter _binaryFormatter = new BinaryFormatter();
						_binaryFormatter.Binder = new DocumentBinder();
						Document doc = (Document)_binaryFormatter.Deserialize(file);
						_childForm.Document = doc;
						_childForm.UserDocument.FilePath = _openFileDialog.FileName;
						doc.IsSaved = true;
						Open_Custom();
						_childForm.Show();
					}
					catch (SerializationException)
					{
						MessageBox.Show("Odczyt z pliku nie powiódł się.", "Nieprawidłowy plik", MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
					catch
					{
						MessageBox.Show("Odczyt z pliku nie powiódł się.", "Błąd podczas operacji plikowej", MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
					finally
					{
						file.Close();
					}
				}
				else MessageBox.Show(this, "Odczyt z pliku nie powiódł się.", "Błąd otwarcia pliku", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Chooses binary or XML saving by the type of the active window; with no active window, or
		/// another kind, nothing happens.
		/// </summary>
		void Save(object sender, EventArgs e)
		{
			if (ActiveMdiChild is Child)
				Save(((ActiveMdiChild as Child).UserDocument), false);
			else if (ActiveMdiChild is ChildStats)
				SaveStats(((ActiveMdiChild as ChildStats).UserDocument), false);
		}

		void SaveAs(object sender, EventArgs e)
		{
			if (ActiveMdiChild is Child)
				Save(((ActiveMdiChild as Child).UserDocument), true);
			else if (ActiveMdiChild is ChildStats)
				SaveStats(((ActiveMdiChild as ChildStats).UserDocument), true);
		}

		void Exit(object sender, EventArgs e)
		{
			Application.Exit();
		}

		/// <summary>
		/// Builds the report matching the type of the active window.
		/// </summary>
		void PrintPreview_Custom(object sender, EventArgs e)
		{
			if (ActiveMdiChild is Child)
				CreateReport();
			else
				if (ActiveMdiChild is ChildStats)
				CreateReportStats();

		}

		/// <summary>
		/// Fills the LocalReport with a chart image, the shortened file path and three data sources
		/// taken from the active test document, then shows the report modally. The data source
		/// names must match the dataset names in the embedded report definition.
		/// </summary>
		protected void CreateReport()
		{
			Report oReport = new Report();
			oReport.reportViewer.LocalReport.ReportEmbeddedResource = "RalneLio.ReportForm.Report.rdlc";
			oReport.reportViewer.LocalReport.SetParameters(
				new Microsoft.Reporting.WinForms.ReportParameter[] {
				 new Microsoft.Reporting.WinForms.ReportParameter("Report_Parameter_ChartImage", (ActiveMdiChild as Child).RenderChartImageForReport()),
				 new Microsoft.Reporting.WinForms.ReportParameter("Report_Parameter_TestPath", Helper.TruncatePath((ActiveMdiChild as Child).UserDocument.FilePath , 75 ))
			});
			oReport.bindingSourceDocument.DataSource = (ActiveMdiChild as Child).UserDocument;
			oReport.reportViewer.LocalReport.DataSources.Add(new Microsoft.Reporting.WinForms.ReportDataSource("RalneLio_Document", oReport.bindingSourceDocument));
			// The document fills a fresh parameter tree, and its hierarchical list is flattened
			// into RezultForReport rows for the parameter table.
			SpecialTree<Parameter> treeP = new SpecialTree<Parameter>();
			(ActiveMdiChild as Child).UserDocument.UserTestParam.FillParamTree(treeP);
			oReport.bindingSourceParam.DataSource = treeP.GetHierarchicalList().ConvertAll(new Converter<SpecialTreeHierarchicalNode<Parameter>, RezultForReport>(RezultForReport.ConvertHelper));
			oReport.reportViewer.LocalReport.DataSources.Add(new Microsoft.Reporting.WinForms.ReportDataSource("RalneLio_ParamForReport", oReport.bindingSourceParam));
			// The result rows come from the tree that the document's CalculateParam already holds.
			oReport.bindingSourceRezult.DataSource = (ActiveMdiChild as Child).UserDocument.CalculateParam.Parameters.GetHierarchicalList().ConvertAll(new Converter<SpecialTreeHierarchicalNode<Parameter>, RezultForReport>(RezultForReport.ConvertHelper));
			oReport.reportViewer.LocalReport.DataSources.Add(new Microsoft.Reporting.WinForms.ReportDataSource("RalneLio_RezultForReport", oReport.bindingSourceRezult));
			oReport.ShowDialog();
		}

		/// <summary>
		/// Same report build as CreateReport, using the statistics definition, the DocumentStats
		/// data source and the statistics document's own parameter tree.
		/// </summary>
		protected void CreateReportStats()
		{
			Report oReport = new Report();
			oReport.reportViewer.LocalReport.ReportEmbeddedResource = "RalneLio.ReportForm.ReportStats.rdlc";
			oReport.reportViewer.LocalReport.SetParameters(
				new Microsoft.Reporting.WinForms.ReportParameter[] {
				 new Microsoft.Reporting.WinForms.ReportParameter("Report_Parameter_ChartImage", (ActiveMdiChild as ChildStats).RenderChartImageForReport()),
				 new Microsoft.Reporting.WinForms.ReportParameter("Report_Parameter_TestPath",Helper.TruncatePath((ActiveMdiChild as ChildStats).UserDocument.FilePath , 75 ))
			});
			oReport.bindingSourceDocumentStats.DataSource = (ActiveMdiChild as ChildStats).UserDocument;
			oReport.reportViewer.LocalReport.DataSources.Add(new Microsoft.Reporting.WinForms.ReportDataSource("RalneLio_DocumentStats", oReport.bindingSourceDocumentStats));
			SpecialTree<Parameter> treeP = new SpecialTree<Parameter>();
			(ActiveMdiChild as ChildStats).UserDocument.FillParamTree(treeP);
			oReport.bindingSourceParam.DataSource = treeP.GetHierarchicalList().ConvertAll(new Converter<SpecialTreeHierarchicalNode<Parameter>, RezultForReport>(RezultForReport.ConvertHelper));
			oReport.reportViewer.LocalReport.DataSources.Add(new Microsoft.Reporting.WinForms.ReportDataSource("RalneLio_ParamForReport", oReport.bindingSourceParam));
			oReport.bindingSourceRezult.DataSource = (ActiveMdiChild as ChildStats).UserDocument.CalculateParam.Parameters.GetHierarchicalList().ConvertAll(new Converter<SpecialTreeHierarchicalNode<Parameter>, RezultForReport>(RezultForReport.ConvertHelper));
			oReport.reportViewer.LocalReport.DataSources.Add(new Microsoft.Reporting.WinForms.ReportDataSource("RalneLio_RezultForReport", oReport.bindingSourceRezult));
			oReport.ShowDialog();
		}

		void Cut(object sender, EventArgs e)
		{
		}

		void Copy(object sender, EventArgs e)
		{
		}

		void Paste(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Opens a second window on the same document object, so both windows show one set of data.
		/// </summary>
		void ShowNewForm(object sender, EventArgs e)
		{
			if (ActiveMdiChild == null) return;

			Form childForm;
			if (ActiveMdiChild is Child)
				childForm = new Child((ActiveMdiChild as Child).UserDocument);
			else if(ActiveMdiChild is ChildStats)
				childForm = new ChildStats((ActiveMdiChild as ChildStats).UserDocument);
			else return;
			childForm.MdiParent = this;
			childForm.Show();

			return;
		}

		/// <summary>
		/// Recomputes which menu items are enabled from three inputs: the active window, its
		/// document, and the connection and test flags of stateForm. It runs after every
		/// connection, state or phase report and after each window activation.
		/// </summary>
		void MenuEnabled_Custom()
		{
			bool isActiveMdiChild = (ActiveMdiChild != null);
			bool isChildForm = false;
			bool isCF_IsAfterStartTest = false;
			bool isCF_NotAfterStartTest = false;
			bool isCF_AddTestParam = false;
			if (ActiveMdiChild is Child)
			{
				// A test window counts as editable only while its document is not the one bound to
				// the running operation, so saving, printing and parameter edits are off during
				// that document's own test.
				isChildForm = isActiveMdiChild && stateForm.OwnerDocument != (ActiveMdiChild as Child).UserDocument;
				isCF_IsAfterStartTest = ( isChildForm ? (ActiveMdiChild as Child).UserDocument.IsAfterStartTest : false );
				isCF_NotAfterStartTest = ( isChildForm ? !(ActiveMdiChild as Child).UserDocument.IsAfterStartTest : false );
				// Parameters can be edited before a start, and after a start only when the test
				// type is not SetL0. For example, a started SetL0 document gives false here.
				isCF_AddTestParam = isCF_NotAfterStartTest || ( isCF_IsAfterStartTest && ( (ActiveMdiChild as Child).UserDocument.UserTestParam.TypeTestParam.TypeOfTest != Tests.SetL0 ) );
			}
			else
				if (ActiveMdiChild is ChildStats)
			{
				// A statistics window never counts as started, so Export ASCII and Clear Data stay
				// disabled for it.
				isChildForm = isActiveMdiChild;
				isCF_IsAfterStartTest = false;
				isCF_NotAfterStartTest = true;
				isCF_AddTestParam = false;
			}

			toolStripMenuItem_Save.Enabled = isChildForm;
			saveToolStripButton.Enabled = isChildForm;
			toolStripMenuItem_SaveAs.Enabled = isChildForm;
			toolStripMenuItem_ExportAscii.Enabled = isCF_IsAfterStartTest;
			toolStripMenuItem_Print.Enabled = isChildForm;
			toolStripMenuItem_PrintPreview.Enabled = isChildForm;
			printPreviewToolStripButton.Enabled = isChildForm;
			toolStripMenuItem_TestParam.Enabled = isCF_AddTestParam;
			// Tare, calibration and manual speed need a connection and no bound document; they do
			// not depend on the active window.
			toolStripMenuItem_Tara.Enabled = (stateForm.OwnerDocument == null) && stateForm.IsConnected;
			toolStripMenuItem_Calib.Enabled = (stateForm.OwnerDocument == null) && stateForm.IsConnected;
			toolStripMenuItem_SetSpeedManual.Enabled = (stateForm.OwnerDocument == null) && stateForm.IsConnected;
			toolStripMenuItem_Metrics.Enabled = isActiveMdiChild;
			toolStripMenuItem_StartTest.Enabled = isCF_NotAfterStartTest && stateForm.IsConnected;
			toolStripMenuItem_HoldOnOff.Enabled = stateForm.IsHold;
			toolStripMenuItem_TimeoutOnOff.Enabled = stateForm.IsTimeOut;
			toolStripMenuItem_StopTest.Enabled = stateForm.IsTestPending;
			toolStripMenuItem_ClearData.Enabled = isCF_IsAfterStartTest;
		}

		/// <summary>
		/// The cast expects a test window as the active child.
		/// </summary>
		private void TestParam_ToolsMenu_Click(object sender, EventArgs e)
		{
			Child childForm = (Child)ActiveMdiChild;
			if (childForm == null) return;
			TestParams tp = childForm.UserDocument.UserTestParam;
			Wizard wizard;
			// The second wizard argument is true when the test has already started.
			if (childForm.UserDocument.IsAfterStartTest)
				wizard = new Wizard(ref tp, true);
			else wizard = new Wizard(ref tp, false);
			if (wizard.ShowDialog() != DialogResult.OK) return;
			wizard.GetTestParam(out tp);
			// After a started test the document keeps its parameter object and only recomputes its
			// parameters and results; before a start, the parameters returned by the wizard
			// replace the old ones.
			if (childForm.UserDocument.IsAfterStartTest)
				childForm.UserDocument.RefreshParamsAndRezult();
			else
				childForm.UserDocument.UserTestParam = tp;
		}

		void ToolBar(object sender, EventArgs e)
		{
			toolStrip.Visible = toolStripMenuItem_ToolBar.Checked;
		}

		void StateBar(object sender, EventArgs e)
		{
			statusStrip.Visible = toolStripMenuItem_StateBar.Checked;
		}

		void Cascade(object sender, EventArgs e)
		{
			LayoutMdi(MdiLayout.Cascade);
		}

		void TileVertical(object sender, EventArgs e)
		{
			LayoutMdi(MdiLayout.TileVertical);
		}

		void TileHorizontal(object sender, EventArgs e)
		{
			LayoutMdi(MdiLayout.TileHorizontal);
		}

		void ArrangeIcons(object sender, EventArgs e)
		{
			LayoutMdi(MdiLayout.ArrangeIcons);
		}

		void CloseAll(object sender, EventArgs e)
		{
			foreach (Form childForm in MdiChildren)
			{
				childForm.Close();
			}
		}

		/// <summary>
		/// Reads the four metric fields from either kind of document, edits them in a dialog, and
		/// writes them back through SetMetric only when the dialog returns OK.
		/// </summary>
		void toolStripMenuItem_Metrics_Click(object sender, EventArgs e)
		{
			string _tester = "";
			string _org = "";
			string _mat = "";
			string _comment = "";
			delSetMetric _del;
			if (ActiveMdiChild is Child)
			{
				var _childForm = ActiveMdiChild as Child;
				_del = _childForm.UserDocument.SetMetric;
				_childForm.UserDocument.GetMetric(ref _tester, ref _mat, ref _org, ref _comment);
			}
			else if (ActiveMdiChild is ChildStats)
			{
				var _childForm = ActiveMdiChild as ChildStats;
				_del = _childForm.UserDocument.SetMetric;
				_childForm.UserDocument.GetMetric(ref _tester, ref _mat, ref _org, ref _comment);
			}
			else return;

			Metrics _metrics = new Metrics();
			_metrics.Tester = _tester;
			_metrics.Organization = _org;
			_metrics.Material = _mat;
			_metrics.Comment = _comment;

			if (_metrics.ShowDialog() != DialogResult.OK) return;

			// The delegate takes arguments in the order tester, material, organization, comment,
			// which differs from the order GetMetric uses.
			_del(_metrics.Tester, _metrics.Material, _metrics.Organization, _metrics.Comment);
		}

		/// <summary>
		/// Starts a test for the active test window. It asks the TMS which force sensor is fitted,
		/// lets the user confirm in StartTest with that sensor's maximum force, binds the document
		/// and queues the start frame for its test type.
		/// </summary>
		private void StartTest_ToolsMenu_Click(object sender, EventArgs e)
		{
			Child childForm = ActiveMdiChild as Child;
			if (childForm == null || !stateForm.IsConnected || stateForm.IsTestPending) return;
			if (stateForm.OwnerDocument != null) return;
			CommandDef.ForceSensor retFs = GetForceSensor();
			if (LastError != LastErrors.NONE)
			{
				MessageBox.Show("Wystąpił błąd komunikacyjny!", "Aplikacja RalvirioTest", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			// A first reply of NONE is queried once more; whatever the second reply is, it is
			// used.
			if (retFs == CommandDef.ForceSensor.NONE)
			{
				retFs = GetForceSensor();
				if (LastError != LastErrors.NONE)
				{
					MessageBox.Show("Wystąpił błąd komunikacyjny!", "Aplikacja RalvirioTest", MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}
			}
			// The sensor is stored in the test parameters before the dialog, which receives the
			// maximum force for that sensor.
			childForm.UserDocument.UserTestParam.ForceSensor = retFs;
			StartTest _startTest = new StartTest(childForm.UserDocument.UserTestParam, CommandDef.GetForce_Max( retFs ));
			if (_startTest.ShowDialog() != DialogResult.OK) return;

			childForm.UserDocument.StartTest();
			// OwnerDocument is set before the start frame is queued, because MainTest dereferences
			// it on every streamed frame that follows.
			stateForm.OwnerDocument = childForm.UserDocument;
			// SetL0 is tested first, then the cyclic flag, so a SetL0 test never takes the cyclic
			// path.
			if (childForm.UserDocument.UserTestParam.TypeTestParam.TypeOfTest == Tests.SetL0)
				StartSetL0(childForm.UserDocument.UserTestParam);
			else if (childForm.UserDocument.UserTestParam.TypeTestParam.IsCyclicTest)
			{
				StartCyclicTest(childForm.UserDocument.UserTestParam);
			}
			else
			{
				StartNormalTest(childForm.UserDocument.UserTestParam, childForm.UserDocument.UserTestParam.TestGeneralParam.FE1.SIValue, childForm.UserDocument.UserTestParam.TestGeneralParam.FE2.SIValue);
			}
		}

		/// <summary>
		/// Opens the tare dialog on the shared virtual document after the same sensor query and
		/// error checks as StartTest_ToolsMenu_Click.
		/// </summary>
		private void Tara_ToolsMenu_Click(object sender, EventArgs e)
		{
			if (!stateForm.IsConnected || stateForm.IsTestPending) return;
			if (stateForm.OwnerDocument != null) return;
			CommandDef.ForceSensor retFs = GetForceSensor();
			if (LastError != LastErrors.NONE)
			{
				MessageBox.Show("Wystąpił błąd komunikacyjny!", "Aplikacja RalvirioTest", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			if (retFs == CommandDef.ForceSensor.NONE)
			{
				retFs = GetForceSensor();
				if (LastError != LastErrors.NONE)
				{
					MessageBox.Show("Wystąpił błąd komunikacyjny!", "Aplikacja RalvirioTest", MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}
			}
			// Parent, the sensor and the dialog reference are set on the reused document each
			// time, so the settings from an earlier tare or calibration are overwritten.
			_virtualDocumentTemp.Parent = this;
			_virtualDocumentTemp.UserTestParam.ForceSensor = retFs;
			_virtualDocumentTemp.TaraDlg = new Tara(_virtualDocumentTemp);
			// Binding happens before ShowDialog, so streamed frames triggered from the dialog have
			// a destination.
			stateForm.OwnerDocument = _virtualDocumentTemp;
			_virtualDocumentTemp.TaraDlg.ShowDialog();
		}

		/// <summary>
		/// Same sequence as Tara_ToolsMenu_Click, but it opens the calibration dialog.
		/// </summary>
		private void Calib_ToolstMenu_Click(object sender, EventArgs e)
		{
			if (!stateForm.IsConnected || stateForm.IsTestPending) return;
			if (stateForm.OwnerDocument != null) return;
			CommandDef.ForceSensor retFs = GetForceSensor();
			if (LastError != LastErrors.NONE)
			{
				MessageBox.Show("Wystąpił błąd komunikacyjny!", "Aplikacja RalvirioTest", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			if (retFs == CommandDef.ForceSensor.NONE)
			{
				retFs = GetForceSensor();
				if (LastError != LastErrors.NONE)
				{
					MessageBox.Show("Wystąpił błąd komunikacyjny!", "Aplikacja RalvirioTest", MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}
			}
			_virtualDocumentTemp.Parent = this;
			_virtualDocumentTemp.UserTestParam.ForceSensor = retFs;
			_virtualDocumentTemp.CalibDlg = new Calib(_virtualDocumentTemp);
			stateForm.OwnerDocument = _virtualDocumentTemp;
			_virtualDocumentTemp.CalibDlg.ShowDialog();
		}

		/// <summary>
		/// Blocks until the loop answers the speed query, shows both speeds for editing, and on OK
		/// queues a write that the loop sends without waiting for a reply.
		/// </summary>
		private void SetSpeed_ToolsMenu_Click(object sender, EventArgs e)
		{
			double retManualVNormal, retManualVMax;
			GetManualV(out retManualVNormal, out retManualVMax);
			if (LastError != LastErrors.NONE)
			{
				MessageBox.Show("Wystąpił błąd komunikacyjny!", "Aplikacja RalvirioTest", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			SetManualSpeed _SetManualSpeed = new SetManualSpeed();
			_SetManualSpeed.SetSpeeds(retManualVNormal, retManualVMax);
			if (_SetManualSpeed.ShowDialog() != DialogResult.OK) return;
			_SetManualSpeed.GetSpeeds(out retManualVNormal, out retManualVMax);
			// The normal speed is passed as the first argument, which SetManualV names vmin.
			SetManualV(retManualVNormal, retManualVMax);
		}

		/// <summary>
		/// Queues HOLDOFF. The loop sends it only in streaming mode while TestSpecialFase is HOLD
		/// and drops it otherwise.
		/// </summary>
		private void HoldOnOff_ToolsMenu_Click(object sender, EventArgs e)
		{
			if (!stateForm.IsHold) return;
			HoldOFF();
			return;
		}

		/// <summary>
		/// Reached through the "Timeout" progress tag, so the question box runs on the UI thread.
		/// Either answer queues TIMEOUTOFF, with true for continue and false for stop.
		/// </summary>
		void ServeTimeout()
		{
			DialogResult _retDlgRes = MessageBox.Show("Wystąpiło przekroczenie czasu trwania procesu. Kontynuować?", "Aplikacja RalvirioTest", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

			if (_retDlgRes == DialogResult.Yes)
			{
				TimeoutOFF(true);
			}
			else
			{
				TimeoutOFF(false);
			}
		}

		/// <summary>
		/// Sends TIMEOUTOFF with continue set, without asking.
		/// </summary>
		private void TimeoutOnOff_ToolsMenu_Click(object sender, EventArgs e)
		{
			if (!stateForm.IsTimeOut) return;
			TimeoutOFF(true);
			return;
		}

		/// <summary>
		/// Queues STOP. In request mode the loop drops it; in streaming mode it sends it and waits
		/// for the stream to end.
		/// </summary>
		private void StopTest_ToolsMenu_Click(object sender, EventArgs e)
		{
			if (!stateForm.IsTestPending) return;
			StopTest();
			return;
		}

		/// <summary>
		/// Clears the samples of the active test document, except while that document is bound or
		/// before it has ever started.
		/// </summary>
		private void toolStripMenuItem_ClearData_Click(object sender, EventArgs e)
		{
			Child childForm = (Child)ActiveMdiChild;
			if (childForm == null) return;
			if (stateForm.OwnerDocument == childForm.UserDocument) return;
			if (!childForm.UserDocument.IsAfterStartTest) return;
			childForm.UserDocument.Clear();
			// Refreshed because Clear Data and Export ASCII depend on whether the document counts
			// as started.
			MenuEnabled_Custom();
			return;
		}

		/// <summary>
		/// Toggles the state window and keeps the menu check mark in step with it.
		/// </summary>
		private void StateRalvirioTest_ToolsMenu_Click(object sender, EventArgs e)
		{
			if (stateForm.Visible)
			{
				stateForm.Hide();
				toolStripMenuItem_StateRalvirioTest.Checked = false;
			}
			else
			{
				stateForm.Show();
				toolStripMenuItem_StateRalvirioTest.Checked = true;
			}
		}

		private void ToolTip_Popup(object sender, PopupEventArgs e)
		{
		}

		/// <summary>
		/// Runs on the UI thread. Percentage 0 carries a tag naming which property changed, and the
		/// Change methods read the current value back through the property, so quick successive
		/// changes may show only the latest value. Codes 10 to 50 carry TableGrowEventArgs from the
		/// five tables.
		/// </summary>
		private void _backgroundComm_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			string _tag = "";
			// For nonzero codes the tag stays empty, so control falls to the table branch below;
			// an unknown tag with code 0 does nothing.
			if (e.ProgressPercentage == 0 ) _tag = (System.String)e.UserState;
			if (_tag == "ConnectionState")
				ChangeConnectionState();
			else if (_tag == "State")
				ChangeState();
			else if (_tag == "LastError")
				ChangeLastError();
			else if (_tag == "TestFase")
				ChangeTestFase();
			else if (_tag == "NCycle")
				ChangeNCycle();
			else if (_tag == "CyclicPoint")
				ChangeCyclicPoint();
			else if (_tag == "Timeout")
				ServeTimeout();
			else 
			{
				// 10 is position, 20 force, 30 time, 40 extension and 50 stress, as assigned by
				// the Table_TableGrow handlers.
				TableGrowEventArgs<double> _params;
				if (e.ProgressPercentage == 10) 
				{
					_params = e.UserState as TableGrowEventArgs<double>;
					ChangeTablePosition(_params.Table, _params.Size);
				}
				else
					if (e.ProgressPercentage == 20)
				{
					_params = e.UserState as TableGrowEventArgs<double>;
					ChangeTableForce(_params.Table, _params.Size);
				}
				else if (e.ProgressPercentage == 30)
				{
					_params = e.UserState as TableGrowEventArgs<double>;
					ChangeTableTime(_params.Table, _params.Size);
				}
				else if (e.ProgressPercentage == 50)
				{
					_params = e.UserState as TableGrowEventArgs<double>;
					ChangeTableStress(_params.Table, _params.Size);
				}
				else if (e.ProgressPercentage == 40)
				{
					_params = e.UserState as TableGrowEventArgs<double>;
					ChangeTableExtens(_params.Table, _params.Size);
				}

			}

		}

		/// <summary>
		/// Sets the status icon and the state window, then recomputes the menus, several of which
		/// depend on the connection.
		/// </summary>
		private void ChangeConnectionState()
		{
			ConnectionStates _temp = ConnectionState;
			if (_temp == ConnectionStates.CONNECTED)
			{
				toolStripStatusConnection.Image = Properties.Resources.Image_ConnectOK;
			}
			else
			{
				toolStripStatusConnection.Image = Properties.Resources.Image_ConnectError;
			}
			stateForm.ConnState = _temp;
			MenuEnabled_Custom();
		}

		/// <summary>
		/// The state window receives the new TMS state word before the menus are recomputed from
		/// its hold, timeout and pending flags.
		/// </summary>
		private void ChangeState()
		{
			stateForm.TMSState = State;
			MenuEnabled_Custom();
		}

		/// <summary>
		/// Only the state window is updated; the menus are refreshed later by the connection or
		/// state report.
		/// </summary>
		private void ChangeLastError()
		{
			stateForm.LastCommError = LastError;
		}

		private void ChangeTestFase()
		{
			stateForm.FaseTest = TestFase;
			MenuEnabled_Custom();
		}

		private void ChangePosition()
		{
			stateForm.Position = Position;
		}

		private void ChangeForce()
		{
			stateForm.Force = Force;
		}

		private void ChangeNCycle()
		{
			stateForm.NCycle = NCycle;
		}

		private void ChangeCyclicPoint()
		{
			stateForm.CyclicPoint = CyclicPoint;
		}

		/// <summary>
		/// The live position display is refreshed even with no bound document; the table's samples
		/// are passed on only when a document is bound.
		/// </summary>
		private void ChangeTablePosition(double[] table, int size)
		{
			stateForm.Position = Position;
			// With no bound document the samples stay only in this class's tables.
			if (stateForm.OwnerDocument == null) return;
			stateForm.OwnerDocument.AddTablePosition(table, size);
		}

		private void ChangeTableForce(double[] table, int size)
		{
			stateForm.Force = Force;
			if (stateForm.OwnerDocument == null) return;
			stateForm.OwnerDocument.AddTableForce(table, size);
		}

		/// <summary>
		/// Time, stress and extension have no live display, only forwarding to the bound document.
		/// </summary>
		private void ChangeTableTime(double[] table, int size)
		{
			if (stateForm.OwnerDocument == null) return;
			stateForm.OwnerDocument.AddTableTime(table, size);
		}

		private void ChangeTableStress(double[] table, int size)
		{
			if (stateForm.OwnerDocument == null) return;
			stateForm.OwnerDocument.AddTableStress(table, size);
		}

		private void ChangeTableExtens(double[] table, int size)
		{
			if (stateForm.OwnerDocument == null) return;
			stateForm.OwnerDocument.AddTableExtens(table, size);
		}

		/// <summary>
		/// Disposes the designer components container before the base form.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Builds the menus, toolbar and status bar. The Edit and Help menus, the print and
		/// print-setup items and Options are created hidden, and MdiWindowListItem makes the Window
		/// menu list the open child windows.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MDIParent));
			this.menuStrip = new System.Windows.Forms.MenuStrip();
			this.menuFile = new System.Windows.Forms.ToolStripMenuItem();
			this.newToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem_New = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem_NewStats = new System.Windows.Forms.ToolStripMenuItem();
			this.openToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem_Open = new System.Windows.Forms.ToolStripMenuItem();
			this.ToolStripMenuItem_OpenStats = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripMenuItem_Save = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem_SaveAs = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem_ExportAscii = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripMenuItem_Print = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem_PrintPreview = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem_PrintSetup = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripMenuItem_Exit = new System.Windows.Forms.ToolStripMenuItem();
			this.menuEdit = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem_Undo = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem_Redo = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripMenuItem_Cut = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem_Copy = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem_Paste = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripMenuItem_SelectAll = new System.Windows.Forms.ToolStripMenuItem();
			this.menuView = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem_ToolBar = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem_StateBar = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem_StateRalvirioTest = new System.Windows.Forms.ToolStripMenuItem();
			this.menuTools = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem_TestParam = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem_Metrics = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem_StartTest = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator11 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripMenuItem_HoldOnOff = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem_TimeoutOnOff = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem_StopTest = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator10 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripMenuItem_ClearData = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator9 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripMenuItem_SetSpeedManual = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem_Tara = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem_Calib = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator12 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripMenuItem_Options = new System.Windows.Forms.ToolStripMenuItem();
			this.menuWindows = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem_NewWindow = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem_Cascade = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem_TileVertical = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem_TileHorizontal = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem_CloseAll = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem_ArrangeIcon = new System.Windows.Forms.ToolStripMenuItem();
			this.menuHelp = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem_Contents = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem_Index = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem_Search = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripMenuItem_About = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStrip = new System.Windows.Forms.ToolStrip();
			this.newToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.newStatsToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.openToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.openStasToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.saveToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.printToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.printPreviewToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.helpToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.statusStrip = new System.Windows.Forms.StatusStrip();
			this.toolStripStatusConnection = new System.Windows.Forms.ToolStripStatusLabel();
			this.toolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
			this.ToolTip = new System.Windows.Forms.ToolTip(this.components);
			this.menuStrip.SuspendLayout();
			this.toolStrip.SuspendLayout();
			this.statusStrip.SuspendLayout();
			this.SuspendLayout();
			// menuStrip
			this.menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuFile,
            this.menuEdit,
            this.menuView,
            this.menuTools,
            this.menuWindows,
            this.menuHelp});
			this.menuStrip.Location = new System.Drawing.Point(0, 0);
			this.menuStrip.MdiWindowListItem = this.menuWindows;
			this.menuStrip.Name = "menuStrip";
			this.menuStrip.Size = new System.Drawing.Size(632, 24);
			this.menuStrip.TabIndex = 0;
			this.menuStrip.Text = "MenuStrip";
			// menuFile
			this.menuFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.newToolStripMenuItem,
            this.openToolStripMenuItem,
            this.toolStripSeparator3,
            this.toolStripMenuItem_Save,
            this.toolStripMenuItem_SaveAs,
            this.toolStripMenuItem_ExportAscii,
            this.toolStripSeparator4,
            this.toolStripMenuItem_Print,
            this.toolStripMenuItem_PrintPreview,
            this.toolStripMenuItem_PrintSetup,
            this.toolStripSeparator5,
            this.toolStripMenuItem_Exit});
			this.menuFile.ImageTransparentColor = System.Drawing.SystemColors.ActiveBorder;
			this.menuFile.Name = "menuFile";
			this.menuFile.Size = new System.Drawing.Size(34, 20);
			this.menuFile.Text = "&Plik";
			// newToolStripMenuItem
			this.newToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem_New,
            this.toolStripMenuItem_NewStats});
			this.newToolStripMenuItem.Name = "newToolStripMenuItem";
			this.newToolStripMenuItem.Size = new System.Drawing.Size(170, 22);
			this.newToolStripMenuItem.Text = "Nowy";
			// toolStripMenuItem_New
			this.toolStripMenuItem_New.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuItem_New.Image")));
			this.toolStripMenuItem_New.ImageTransparentColor = System.Drawing.Color.Black;
			this.toolStripMenuItem_New.Name = "toolStripMenuItem_New";
			this.toolStripMenuItem_New.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.N)));
			this.toolStripMenuItem_New.Size = new System.Drawing.Size(155, 22);
			this.toolStripMenuItem_New.Text = "&Nowy";
			this.toolStripMenuItem_New.Click += new System.EventHandler(this.CreateNewForm);
			// toolStripMenuItem_NewStats
			this.toolStripMenuItem_NewStats.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuItem_NewStats.Image")));
			this.toolStripMenuItem_NewStats.ImageTransparentColor = System.Drawing.Color.Black;
			this.toolStripMenuItem_NewStats.Name = "toolStripMenuItem_NewStats";
			this.toolStripMenuItem_NewStats.Size = new System.Drawing.Size(155, 22);
			this.toolStripMenuItem_NewStats.Text = "Nowa statystyka";
			this.toolStripMenuItem_NewStats.Click += new System.EventHandler(this.toolStripMenuItem_NewStats_Click);
			// openToolStripMenuItem
			this.openToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem_Open,
            this.ToolStripMenuItem_OpenStats});
			this.openToolStripMenuItem.Name = "openToolStripMenuItem";
			this.openToolStripMenuItem.Size = new System.Drawing.Size(170, 22);
			this.openToolStripMenuItem.Text = "Otwórz";
			// toolStripMenuItem_Open
			this.toolStripMenuItem_Open.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuItem_Open.Image")));
			this.toolStripMenuItem_Open.ImageTransparentColor = System.Drawing.Color.Black;
			this.toolStripMenuItem_Open.Name = "toolStripMenuItem_Open";
			this.toolStripMenuItem_Open.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.O)));
			this.toolStripMenuItem_Open.Size = new System.Drawing.Size(183, 22);
			this.toolStripMenuItem_Open.Text = "&Otwórz test...";
			this.toolStripMenuItem_Open.Click += new System.EventHandler(this.OpenFile);
			// ToolStripMenuItem_OpenStats
			this.ToolStripMenuItem_OpenStats.Image = ((System.Drawing.Image)(resources.GetObject("ToolStripMenuItem_OpenStats.Image")));
			this.ToolStripMenuItem_OpenStats.Name = "ToolStripMenuItem_OpenStats";
			this.ToolStripMenuItem_OpenStats.Size = new System.Drawing.Size(183, 22);
			this.ToolStripMenuItem_OpenStats.Text = "Otwórz statystykę...";
			this.ToolStripMenuItem_OpenStats.Click += new System.EventHandler(this.OpenStats);
			// toolStripSeparator3
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			this.toolStripSeparator3.Size = new System.Drawing.Size(167, 6);
			// toolStripMenuItem_Save
			this.toolStripMenuItem_Save.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuItem_Save.Image")));
			this.toolStripMenuItem_Save.ImageTransparentColor = System.Drawing.Color.Black;
			this.toolStripMenuItem_Save.Name = "toolStripMenuItem_Save";
			this.toolStripMenuItem_Save.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.S)));
			this.toolStripMenuItem_Save.Size = new System.Drawing.Size(170, 22);
			this.toolStripMenuItem_Save.Text = "&Zapisz";
			this.toolStripMenuItem_Save.Click += new System.EventHandler(this.Save);
			// toolStripMenuItem_SaveAs
			this.toolStripMenuItem_SaveAs.Name = "toolStripMenuItem_SaveAs";
			this.toolStripMenuItem_SaveAs.Size = new System.Drawing.Size(170, 22);
			this.toolStripMenuItem_SaveAs.Text = "Za&pisz jako...";
			this.toolStripMenuItem_SaveAs.Click += new System.EventHandler(this.SaveAs);
			// toolStripMenuItem_ExportAscii
			this.toolStripMenuItem_ExportAscii.Name = "toolStripMenuItem_ExportAscii";
			this.toolStripMenuItem_ExportAscii.Size = new System.Drawing.Size(170, 22);
			this.toolStripMenuItem_ExportAscii.Text = "Eksport ASCII...";
			this.toolStripMenuItem_ExportAscii.Click += new System.EventHandler(this.toolStripMenuItem_ExportAscii_Click);
			// toolStripSeparator4
			this.toolStripSeparator4.Name = "toolStripSeparator4";
			this.toolStripSeparator4.Size = new System.Drawing.Size(167, 6);
			// toolStripMenuItem_Print
			this.toolStripMenuItem_Print.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuItem_Print.Image")));
			this.toolStripMenuItem_Print.ImageTransparentColor = System.Drawing.Color.Black;
			this.toolStripMenuItem_Print.Name = "toolStripMenuItem_Print";
			this.toolStripMenuItem_Print.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.P)));
			this.toolStripMenuItem_Print.Size = new System.Drawing.Size(170, 22);
			this.toolStripMenuItem_Print.Text = "&Drukuj...";
			this.toolStripMenuItem_Print.Visible = false;
			// toolStripMenuItem_PrintPreview
			this.toolStripMenuItem_PrintPreview.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuItem_PrintPreview.Image")));
			this.toolStripMenuItem_PrintPreview.ImageTransparentColor = System.Drawing.Color.Black;
			this.toolStripMenuItem_PrintPreview.Name = "toolStripMenuItem_PrintPreview";
			this.toolStripMenuItem_PrintPreview.Size = new System.Drawing.Size(170, 22);
			this.toolStripMenuItem_PrintPreview.Text = "&Generuj raport...";
			this.toolStripMenuItem_PrintPreview.Click += new System.EventHandler(this.toolStripMenuItem_PrintPreview_Click);
			// toolStripMenuItem_PrintSetup
			this.toolStripMenuItem_PrintSetup.Name = "toolStripMenuItem_PrintSetup";
			this.toolStripMenuItem_PrintSetup.Size = new System.Drawing.Size(170, 22);
			this.toolStripMenuItem_PrintSetup.Text = "Ustawienia wydruku";
			this.toolStripMenuItem_PrintSetup.Visible = false;
			// toolStripSeparator5
			this.toolStripSeparator5.Name = "toolStripSeparator5";
			this.toolStripSeparator5.Size = new System.Drawing.Size(167, 6);
			// toolStripMenuItem_Exit
			this.toolStripMenuItem_Exit.Name = "toolStripMenuItem_Exit";
			this.toolStripMenuItem_Exit.Size = new System.Drawing.Size(170, 22);
			this.toolStripMenuItem_Exit.Text = "Za&kończ";
			this.toolStripMenuItem_Exit.Click += new System.EventHandler(this.Exit);
			// menuEdit
			this.menuEdit.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem_Undo,
            this.toolStripMenuItem_Redo,
            this.toolStripSeparator6,
            this.toolStripMenuItem_Cut,
            this.toolStripMenuItem_Copy,
            this.toolStripMenuItem_Paste,
            this.toolStripSeparator7,
            this.toolStripMenuItem_SelectAll});
			this.menuEdit.Name = "menuEdit";
			this.menuEdit.Size = new System.Drawing.Size(51, 20);
			this.menuEdit.Text = "&Edycja";
			this.menuEdit.Visible = false;
			// toolStripMenuItem_Undo
			this.toolStripMenuItem_Undo.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuItem_Undo.Image")));
			this.toolStripMenuItem_Undo.ImageTransparentColor = System.Drawing.Color.Black;
			this.toolStripMenuItem_Undo.Name = "toolStripMenuItem_Undo";
			this.toolStripMenuItem_Undo.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Z)));
			this.toolStripMenuItem_Undo.Size = new System.Drawing.Size(199, 22);
			this.toolStripMenuItem_Undo.Text = "C&ofnij";
			// toolStripMenuItem_Redo
			this.toolStripMenuItem_Redo.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuItem_Redo.Image")));
			this.toolStripMenuItem_Redo.ImageTransparentColor = System.Drawing.Color.Black;
			this.toolStripMenuItem_Redo.Name = "toolStripMenuItem_Redo";
			this.toolStripMenuItem_Redo.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Y)));
			this.toolStripMenuItem_Redo.Size = new System.Drawing.Size(199, 22);
			this.toolStripMenuItem_Redo.Text = "&Powtórz";
			// toolStripSeparator6
			this.toolStripSeparator6.Name = "toolStripSeparator6";
			this.toolStripSeparator6.Size = new System.Drawing.Size(196, 6);
			// toolStripMenuItem_Cut
			this.toolStripMenuItem_Cut.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuItem_Cut.Image")));
			this.toolStripMenuItem_Cut.ImageTransparentColor = System.Drawing.Color.Black;
			this.toolStripMenuItem_Cut.Name = "toolStripMenuItem_Cut";
			this.toolStripMenuItem_Cut.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.X)));
			this.toolStripMenuItem_Cut.Size = new System.Drawing.Size(199, 22);
			this.toolStripMenuItem_Cut.Text = "Wyt&nij";
			this.toolStripMenuItem_Cut.Click += new System.EventHandler(this.Cut);
			// toolStripMenuItem_Copy
			this.toolStripMenuItem_Copy.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuItem_Copy.Image")));
			this.toolStripMenuItem_Copy.ImageTransparentColor = System.Drawing.Color.Black;
			this.toolStripMenuItem_Copy.Name = "toolStripMenuItem_Copy";
			this.toolStripMenuItem_Copy.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.C)));
			this.toolStripMenuItem_Copy.Size = new System.Drawing.Size(199, 22);
			this.toolStripMenuItem_Copy.Text = "&Kopiuj";
			this.toolStripMenuItem_Copy.Click += new System.EventHandler(this.Copy);
			// toolStripMenuItem_Paste
			this.toolStripMenuItem_Paste.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuItem_Paste.Image")));
			this.toolStripMenuItem_Paste.ImageTransparentColor = System.Drawing.Color.Black;
			this.toolStripMenuItem_Paste.Name = "toolStripMenuItem_Paste";
			this.toolStripMenuItem_Paste.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.V)));
			this.toolStripMenuItem_Paste.Size = new System.Drawing.Size(199, 22);
			this.toolStripMenuItem_Paste.Text = "Wkl&ej";
			this.toolStripMenuItem_Paste.Click += new System.EventHandler(this.Paste);
			// toolStripSeparator7
			this.toolStripSeparator7.Name = "toolStripSeparator7";
			this.toolStripSeparator7.Size = new System.Drawing.Size(196, 6);
			// toolStripMenuItem_SelectAll
			this.toolStripMenuItem_SelectAll.Name = "toolStripMenuItem_SelectAll";
			this.toolStripMenuItem_SelectAll.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.A)));
			this.toolStripMenuItem_SelectAll.Size = new System.Drawing.Size(199, 22);
			this.toolStripMenuItem_SelectAll.Text = "Z&aznacz wszystko";
			// menuView
			this.menuView.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem_ToolBar,
            this.toolStripMenuItem_StateBar,
            this.toolStripMenuItem_StateRalvirioTest});
			this.menuView.Name = "menuView";
			this.menuView.Size = new System.Drawing.Size(48, 20);
			this.menuView.Text = "&Widok";
			// toolStripMenuItem_ToolBar
			this.toolStripMenuItem_ToolBar.Checked = true;
			this.toolStripMenuItem_ToolBar.CheckOnClick = true;
			this.toolStripMenuItem_ToolBar.CheckState = System.Windows.Forms.CheckState.Checked;
			this.toolStripMenuItem_ToolBar.Name = "toolStripMenuItem_ToolBar";
			this.toolStripMenuItem_ToolBar.Size = new System.Drawing.Size(147, 22);
			this.toolStripMenuItem_ToolBar.Text = "Pasek &narzędzi";
			this.toolStripMenuItem_ToolBar.Click += new System.EventHandler(this.ToolBar);
			// toolStripMenuItem_StateBar
			this.toolStripMenuItem_StateBar.Checked = true;
			this.toolStripMenuItem_StateBar.CheckOnClick = true;
			this.toolStripMenuItem_StateBar.CheckState = System.Windows.Forms.CheckState.Checked;
			this.toolStripMenuItem_StateBar.Name = "toolStripMenuItem_StateBar";
			this.toolStripMenuItem_StateBar.Size = new System.Drawing.Size(147, 22);
			this.toolStripMenuItem_StateBar.Text = "Pasek &statusu";
			this.toolStripMenuItem_StateBar.Click += new System.EventHandler(this.StateBar);
			// toolStripMenuItem_StateRalvirioTest
			this.toolStripMenuItem_StateRalvirioTest.Name = "toolStripMenuItem_StateRalvirioTest";
			this.toolStripMenuItem_StateRalvirioTest.Size = new System.Drawing.Size(147, 22);
			this.toolStripMenuItem_StateRalvirioTest.Text = "Status &RalvirioTest";
			this.toolStripMenuItem_StateRalvirioTest.Click += new System.EventHandler(this.StateRalvirioTest_ToolsMenu_Click);
			// menuTools
			this.menuTools.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem_TestParam,
            this.toolStripMenuItem_Metrics,
            this.toolStripMenuItem_StartTest,
            this.toolStripSeparator11,
            this.toolStripMenuItem_HoldOnOff,
            this.toolStripMenuItem_TimeoutOnOff,
            this.toolStripMenuItem_StopTest,
            this.toolStripSeparator10,
            this.toolStripMenuItem_ClearData,
            this.toolStripSeparator9,
            this.toolStripMenuItem_SetSpeedManual,
            this.toolStripMenuItem_Tara,
            this.toolStripMenuItem_Calib,
            this.toolStripSeparator12,
            this.toolStripMenuItem_Options});
			this.menuTools.Name = "menuTools";
			this.menuTools.Size = new System.Drawing.Size(66, 20);
			this.menuTools.Text = "&Narzędzia";
			// toolStripMenuItem_TestParam
			this.toolStripMenuItem_TestParam.Name = "toolStripMenuItem_TestParam";
			this.toolStripMenuItem_TestParam.Size = new System.Drawing.Size(261, 22);
			this.toolStripMenuItem_TestParam.Text = "&Parametry testu...";
			this.toolStripMenuItem_TestParam.Click += new System.EventHandler(this.TestParam_ToolsMenu_Click);
			// toolStripMenuItem_Metrics
			this.toolStripMenuItem_Metrics.Name = "toolStripMenuItem_Metrics";
			this.toolStripMenuItem_Metrics.Size = new System.Drawing.Size(261, 22);
			this.toolStripMenuItem_Metrics.Text = "Metryka próby...";
			this.toolStripMenuItem_Metrics.Click += new System.EventHandler(this.toolStripMenuItem_Metrics_Click);
			// toolStripMenuItem_StartTest
			this.toolStripMenuItem_StartTest.Name = "toolStripMenuItem_StartTest";
			this.toolStripMenuItem_StartTest.Size = new System.Drawing.Size(261, 22);
			this.toolStripMenuItem_StartTest.Text = "Start testu...";
			this.toolStripMenuItem_StartTest.Click += new System.EventHandler(this.StartTest_ToolsMenu_Click);
			// toolStripSeparator11
			this.toolStripSeparator11.Name = "toolStripSeparator11";
			this.toolStripSeparator11.Size = new System.Drawing.Size(258, 6);
			// toolStripMenuItem_HoldOnOff
			this.toolStripMenuItem_HoldOnOff.Name = "toolStripMenuItem_HoldOnOff";
			this.toolStripMenuItem_HoldOnOff.Size = new System.Drawing.Size(261, 22);
			this.toolStripMenuItem_HoldOnOff.Text = "Wyłącz hold";
			this.toolStripMenuItem_HoldOnOff.Click += new System.EventHandler(this.HoldOnOff_ToolsMenu_Click);
			// toolStripMenuItem_TimeoutOnOff
			this.toolStripMenuItem_TimeoutOnOff.Name = "toolStripMenuItem_TimeoutOnOff";
			this.toolStripMenuItem_TimeoutOnOff.Size = new System.Drawing.Size(261, 22);
			this.toolStripMenuItem_TimeoutOnOff.Text = "Wyłącz timeout";
			this.toolStripMenuItem_TimeoutOnOff.Visible = false;
			this.toolStripMenuItem_TimeoutOnOff.Click += new System.EventHandler(this.TimeoutOnOff_ToolsMenu_Click);
			// toolStripMenuItem_StopTest
			this.toolStripMenuItem_StopTest.Name = "toolStripMenuItem_StopTest";
			this.toolStripMenuItem_StopTest.Size = new System.Drawing.Size(261, 22);
			this.toolStripMenuItem_StopTest.Text = "Zakończ test";
			this.toolStripMenuItem_StopTest.Click += new System.EventHandler(this.StopTest_ToolsMenu_Click);
			// toolStripSeparator10
			this.toolStripSeparator10.Name = "toolStripSeparator10";
			this.toolStripSeparator10.Size = new System.Drawing.Size(258, 6);
			// toolStripMenuItem_ClearData
			this.toolStripMenuItem_ClearData.Name = "toolStripMenuItem_ClearData";
			this.toolStripMenuItem_ClearData.Size = new System.Drawing.Size(261, 22);
			this.toolStripMenuItem_ClearData.Text = "Wyczyść dane";
			this.toolStripMenuItem_ClearData.Click += new System.EventHandler(this.toolStripMenuItem_ClearData_Click);
			// toolStripSeparator9
			this.toolStripSeparator9.Name = "toolStripSeparator9";
			this.toolStripSeparator9.Size = new System.Drawing.Size(258, 6);
			this.toolStripSeparator9.Visible = false;
			// toolStripMenuItem_SetSpeedManual
			this.toolStripMenuItem_SetSpeedManual.Name = "toolStripMenuItem_SetSpeedManual";
			this.toolStripMenuItem_SetSpeedManual.Size = new System.Drawing.Size(261, 22);
			this.toolStripMenuItem_SetSpeedManual.Text = "Nastawy prędkości w trybie ręcznym...";
			this.toolStripMenuItem_SetSpeedManual.Click += new System.EventHandler(this.SetSpeed_ToolsMenu_Click);
			// toolStripMenuItem_Tara
			this.toolStripMenuItem_Tara.Name = "toolStripMenuItem_Tara";
			this.toolStripMenuItem_Tara.Size = new System.Drawing.Size(261, 22);
			this.toolStripMenuItem_Tara.Text = "Zerowania...";
			this.toolStripMenuItem_Tara.Click += new System.EventHandler(this.Tara_ToolsMenu_Click);
			// toolStripMenuItem_Calib
			this.toolStripMenuItem_Calib.Name = "toolStripMenuItem_Calib";
			this.toolStripMenuItem_Calib.Size = new System.Drawing.Size(261, 22);
			this.toolStripMenuItem_Calib.Text = "Kalibracja...";
			this.toolStripMenuItem_Calib.Click += new System.EventHandler(this.Calib_ToolstMenu_Click);
			// toolStripSeparator12
			this.toolStripSeparator12.Name = "toolStripSeparator12";
			this.toolStripSeparator12.Size = new System.Drawing.Size(258, 6);
			this.toolStripSeparator12.Visible = false;
			// toolStripMenuItem_Options
			this.toolStripMenuItem_Options.Name = "toolStripMenuItem_Options";
			this.toolStripMenuItem_Options.Size = new System.Drawing.Size(261, 22);
			this.toolStripMenuItem_Options.Text = "&Opcje";
			this.toolStripMenuItem_Options.Visible = false;
			// menuWindows
			this.menuWindows.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem_NewWindow,
            this.toolStripMenuItem_Cascade,
            this.toolStripMenuItem_TileVertical,
            this.toolStripMenuItem_TileHorizontal,
            this.toolStripMenuItem_CloseAll,
            this.toolStripMenuItem_ArrangeIcon});
			this.menuWindows.Name = "menuWindows";
			this.menuWindows.Size = new System.Drawing.Size(44, 20);
			this.menuWindows.Text = "&Okno";
			// toolStripMenuItem_NewWindow
			this.toolStripMenuItem_NewWindow.Name = "toolStripMenuItem_NewWindow";
			this.toolStripMenuItem_NewWindow.Size = new System.Drawing.Size(161, 22);
			this.toolStripMenuItem_NewWindow.Text = "&Nowe okno";
			this.toolStripMenuItem_NewWindow.Click += new System.EventHandler(this.ShowNewForm);
			// toolStripMenuItem_Cascade
			this.toolStripMenuItem_Cascade.Name = "toolStripMenuItem_Cascade";
			this.toolStripMenuItem_Cascade.Size = new System.Drawing.Size(161, 22);
			this.toolStripMenuItem_Cascade.Text = "&Kaskada";
			this.toolStripMenuItem_Cascade.Click += new System.EventHandler(this.Cascade);
			// toolStripMenuItem_TileVertical
			this.toolStripMenuItem_TileVertical.Name = "toolStripMenuItem_TileVertical";
			this.toolStripMenuItem_TileVertical.Size = new System.Drawing.Size(161, 22);
			this.toolStripMenuItem_TileVertical.Text = "Rozmieść p&ionowo";
			this.toolStripMenuItem_TileVertical.Click += new System.EventHandler(this.TileVertical);
			// toolStripMenuItem_TileHorizontal
			this.toolStripMenuItem_TileHorizontal.Name = "toolStripMenuItem_TileHorizontal";
			this.toolStripMenuItem_TileHorizontal.Size = new System.Drawing.Size(161, 22);
			this.toolStripMenuItem_TileHorizontal.Text = "Rozmieść p&oziomo";
			this.toolStripMenuItem_TileHorizontal.Click += new System.EventHandler(this.TileHorizontal);
			// toolStripMenuItem_CloseAll
			this.toolStripMenuItem_CloseAll.Name = "toolStripMenuItem_CloseAll";
			this.toolStripMenuItem_CloseAll.Size = new System.Drawing.Size(161, 22);
			this.toolStripMenuItem_CloseAll.Text = "&Zamknij wszystkie";
			this.toolStripMenuItem_CloseAll.Click += new System.EventHandler(this.CloseAll);
			// toolStripMenuItem_ArrangeIcon
			this.toolStripMenuItem_ArrangeIcon.Name = "toolStripMenuItem_ArrangeIcon";
			this.toolStripMenuItem_ArrangeIcon.Size = new System.Drawing.Size(161, 22);
			this.toolStripMenuItem_ArrangeIcon.Text = "&Rozmieść ikony";
			this.toolStripMenuItem_ArrangeIcon.Click += new System.EventHandler(this.ArrangeIcons);
			// menuHelp
			this.menuHelp.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem_Contents,
            this.toolStripMenuItem_Index,
            this.toolStripMenuItem_Search,
            this.toolStripSeparator8,
            this.toolStripMenuItem_About});
			this.menuHelp.Name = "menuHelp";
			this.menuHelp.Size = new System.Drawing.Size(50, 20);
			this.menuHelp.Text = "Pomo&c";
			this.menuHelp.Visible = false;
			// toolStripMenuItem_Contents
			this.toolStripMenuItem_Contents.Name = "toolStripMenuItem_Contents";
			this.toolStripMenuItem_Contents.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.F1)));
			this.toolStripMenuItem_Contents.Size = new System.Drawing.Size(182, 22);
			this.toolStripMenuItem_Contents.Text = "S&pis tematów";
			// toolStripMenuItem_Index
			this.toolStripMenuItem_Index.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuItem_Index.Image")));
			this.toolStripMenuItem_Index.ImageTransparentColor = System.Drawing.Color.Black;
			this.toolStripMenuItem_Index.Name = "toolStripMenuItem_Index";
			this.toolStripMenuItem_Index.Size = new System.Drawing.Size(182, 22);
			this.toolStripMenuItem_Index.Text = "&Indeks";
			// toolStripMenuItem_Search
			this.toolStripMenuItem_Search.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuItem_Search.Image")));
			this.toolStripMenuItem_Search.ImageTransparentColor = System.Drawing.Color.Black;
			this.toolStripMenuItem_Search.Name = "toolStripMenuItem_Search";
			this.toolStripMenuItem_Search.Size = new System.Drawing.Size(182, 22);
			this.toolStripMenuItem_Search.Text = "&Szukaj";
			// toolStripSeparator8
			this.toolStripSeparator8.Name = "toolStripSeparator8";
			this.toolStripSeparator8.Size = new System.Drawing.Size(179, 6);
			// toolStripMenuItem_About
			this.toolStripMenuItem_About.Name = "toolStripMenuItem_About";
			this.toolStripMenuItem_About.Size = new System.Drawing.Size(182, 22);
			this.toolStripMenuItem_About.Text = "&O programie...";
			// toolStrip
			this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.newToolStripButton,
            this.newStatsToolStripButton,
            this.openToolStripButton,
            this.openStasToolStripButton,
            this.saveToolStripButton,
            this.toolStripSeparator1,
            this.printToolStripButton,
            this.printPreviewToolStripButton,
            this.toolStripSeparator2,
            this.helpToolStripButton});
			this.toolStrip.Location = new System.Drawing.Point(0, 24);
			this.toolStrip.Name = "toolStrip";
			this.toolStrip.Size = new System.Drawing.Size(632, 25);
			this.toolStrip.TabIndex = 1;
			this.toolStrip.Text = "ToolStrip";
			// newToolStripButton
			this.newToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.newToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("newToolStripButton.Image")));
			this.newToolStripButton.ImageTransparentColor = System.Drawing.Color.Black;
			this.newToolStripButton.Name = "newToolStripButton";
			this.newToolStripButton.Size = new System.Drawing.Size(23, 22);
			this.newToolStripButton.Text = "Nowy";
			this.newToolStripButton.Click += new System.EventHandler(this.CreateNewForm);
			// newStatsToolStripButton
			this.newStatsToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.newStatsToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("newStatsToolStripButton.Image")));
			this.newStatsToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.newStatsToolStripButton.Name = "newStatsToolStripButton";
			this.newStatsToolStripButton.Size = new System.Drawing.Size(23, 22);
			this.newStatsToolStripButton.Text = "Nowa Statystyka";
			this.newStatsToolStripButton.Click += new System.EventHandler(this.toolStripMenuItem_NewStats_Click);
			// openToolStripButton
			this.openToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.openToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("openToolStripButton.Image")));
			this.openToolStripButton.ImageTransparentColor = System.Drawing.Color.Black;
			this.openToolStripButton.Name = "openToolStripButton";
			this.openToolStripButton.Size = new System.Drawing.Size(23, 22);
			this.openToolStripButton.Text = "Otwórz";
			this.openToolStripButton.Click += new System.EventHandler(this.OpenFile);
			// openStasToolStripButton
			this.openStasToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.openStasToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("openStasToolStripButton.Image")));
			this.openStasToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.openStasToolStripButton.Name = "openStasToolStripButton";
			this.openStasToolStripButton.Size = new System.Drawing.Size(23, 22);
			this.openStasToolStripButton.Text = "Otwórz statystykę";
			this.openStasToolStripButton.Click += new System.EventHandler(this.OpenStats);
			// saveToolStripButton
			this.saveToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.saveToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("saveToolStripButton.Image")));
			this.saveToolStripButton.ImageTransparentColor = System.Drawing.Color.Black;
			this.saveToolStripButton.Name = "saveToolStripButton";
			this.saveToolStripButton.Size = new System.Drawing.Size(23, 22);
			this.saveToolStripButton.Text = "Zapisz";
			this.saveToolStripButton.Click += new System.EventHandler(this.Save);
			// toolStripSeparator1
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
			// printToolStripButton
			this.printToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.printToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("printToolStripButton.Image")));
			this.printToolStripButton.ImageTransparentColor = System.Drawing.Color.Black;
			this.printToolStripButton.Name = "printToolStripButton";
			this.printToolStripButton.Size = new System.Drawing.Size(23, 22);
			this.printToolStripButton.Text = "Drukuj";
			this.printToolStripButton.Visible = false;
			// printPreviewToolStripButton
			this.printPreviewToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.printPreviewToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("printPreviewToolStripButton.Image")));
			this.printPreviewToolStripButton.ImageTransparentColor = System.Drawing.Color.Black;
			this.printPreviewToolStripButton.Name = "printPreviewToolStripButton";
			this.printPreviewToolStripButton.Size = new System.Drawing.Size(23, 22);
			this.printPreviewToolStripButton.Text = "Generuj raport";
			this.printPreviewToolStripButton.Click += new System.EventHandler(this.toolStripMenuItem_PrintPreview_Click);
			// toolStripSeparator2
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
			// helpToolStripButton
			this.helpToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.helpToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("helpToolStripButton.Image")));
			this.helpToolStripButton.ImageTransparentColor = System.Drawing.Color.Black;
			this.helpToolStripButton.Name = "helpToolStripButton";
			this.helpToolStripButton.Size = new System.Drawing.Size(23, 22);
			this.helpToolStripButton.Text = "Pomoc";
			this.helpToolStripButton.Visible = false;
			// statusStrip
			this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusConnection,
            this.toolStripStatusLabel});
			this.statusStrip.Location = new System.Drawing.Point(0, 431);
			this.statusStrip.Name = "statusStrip";
			this.statusStrip.ShowItemToolTips = true;
			this.statusStrip.Size = new System.Drawing.Size(632, 22);
			this.statusStrip.TabIndex = 2;
			this.statusStrip.Text = "StateStrip";
			// toolStripStatusConnection
			this.toolStripStatusConnection.ActiveLinkColor = System.Drawing.Color.Red;
			this.toolStripStatusConnection.AutoSize = false;
			this.toolStripStatusConnection.BackColor = System.Drawing.SystemColors.Control;
			this.toolStripStatusConnection.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripStatusConnection.Image = Properties.Resources.Image_ConnectError;
			this.toolStripStatusConnection.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.toolStripStatusConnection.Name = "toolStripStatusConnection";
			this.toolStripStatusConnection.Size = new System.Drawing.Size(35, 17);
			this.toolStripStatusConnection.Text = "Brak połączenia";
			this.toolStripStatusConnection.ToolTipText = "Status komunikacji";
			// toolStripStatusLabel
			this.toolStripStatusLabel.Name = "toolStripStatusLabel";
			this.toolStripStatusLabel.Size = new System.Drawing.Size(33, 17);
			this.toolStripStatusLabel.Text = "State";
			this.toolStripStatusLabel.ToolTipText = "Status komunikacji";
			this.toolStripStatusLabel.Visible = false;
			// ToolTip
			this.ToolTip.Popup += new System.Windows.Forms.PopupEventHandler(this.ToolTip_Popup);
			// MDIParent
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(632, 453);
			this.Controls.Add(this.statusStrip);
			this.Controls.Add(this.toolStrip);
			this.Controls.Add(this.menuStrip);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.IsMdiContainer = true;
			this.MainMenuStrip = this.menuStrip;
			this.Name = "MDIParent";
			this.Text = "MDIParent";
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MDIParent_FormClosed);
			this.MdiChildActivate += new System.EventHandler(this.MDIParent_MdiChildActivate);
			this.menuStrip.ResumeLayout(false);
			this.menuStrip.PerformLayout();
			this.toolStrip.ResumeLayout(false);
			this.toolStrip.PerformLayout();
			this.statusStrip.ResumeLayout(false);
			this.statusStrip.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// Enables the window-dependent items from the plain presence of an active child, then
        /// calls MenuEnabled_Custom, whose finer rules overwrite the items both set, such as Save,
        /// Save As and the print items.
        /// </summary>
        void MDIParent_MdiChildActivate(object sender, EventArgs e)
		{
			bool isActiveMdiChild = (ActiveMdiChild != null);
			toolStripMenuItem_Save.Enabled = isActiveMdiChild;
			saveToolStripButton.Enabled = isActiveMdiChild;
			toolStripMenuItem_SaveAs.Enabled = isActiveMdiChild;
			toolStripMenuItem_Print.Enabled = isActiveMdiChild;
			toolStripMenuItem_PrintPreview.Enabled = isActiveMdiChild;
			printPreviewToolStripButton.Enabled = isActiveMdiChild;
			toolStripMenuItem_Undo.Enabled = isActiveMdiChild;
			toolStripMenuItem_Redo.Enabled = isActiveMdiChild;
			toolStripMenuItem_Cut.Enabled = isActiveMdiChild;
			toolStripMenuItem_Copy.Enabled = isActiveMdiChild;
			toolStripMenuItem_Paste.Enabled = isActiveMdiChild;
			toolStripMenuItem_SelectAll.Enabled = isActiveMdiChild;
			toolStripMenuItem_NewWindow.Enabled = isActiveMdiChild;
			toolStripMenuItem_Cascade.Enabled = isActiveMdiChild;
			toolStripMenuItem_TileVertical.Enabled = isActiveMdiChild;
			toolStripMenuItem_TileHorizontal.Enabled = isActiveMdiChild;
			toolStripMenuItem_CloseAll.Enabled = isActiveMdiChild;
			toolStripMenuItem_ArrangeIcon.Enabled = isActiveMdiChild;
			// Must stay last, or the broad settings above would undo the finer rules.
			MDIParent_MdiChildActivate_Custom(sender, e);
		}

        void MDIParent_MdiChildActivate_Custom(object sender, EventArgs e)
		{
			MenuEnabled_Custom();
		}

		void toolStripMenuItem_PrintPreview_Click(object sender, EventArgs e)
		{
			PrintPreview_Custom(sender, e);
		}

		/// <summary>
		/// Writes the active test document as UTF-8 text through the document's own ExportToAscii.
		/// </summary>
		void toolStripMenuItem_ExportAscii_Click(object sender, EventArgs e)
		{
			SaveFileDialog _saveFileDialog = new System.Windows.Forms.SaveFileDialog();
			_saveFileDialog.Filter = "Text Files (*.dat)|*.dat|All Files (*.*)|*.*";
			_saveFileDialog.FilterIndex = 1;
			if (_saveFileDialog.ShowDialog(this) != DialogResult.OK) return;
			Stream _streamSaveFile;
			StreamWriter _streamWriter = null;
			if ((_streamSaveFile = _saveFileDialog.OpenFile()) != null)
			{
				try
				{
					// The writer wraps the file stream, and closing the writer also closes that
					// stream.
					_streamWriter = new StreamWriter( _streamSaveFile , System.Text.Encoding.UTF8);
					(ActiveMdiChild as Child).UserDocument.ExportToAscii( _streamWriter );
					_streamWriter.Close();
				}
				catch
				{
					MessageBox.Show("Zapis do pliku nie powiódł się.", "Błąd podczas operacji plikowej", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				finally
				{
					// As in Save: after a failed write closing fails once more.
					try
					{
						// The writer is null when its constructor failed, and then only the raw
						// stream is closed.
						if (_streamWriter != null)
							_streamWriter.Close();
						_streamSaveFile.Close();
					}
					catch (IOException) { }
				}
			}
			else
			{
				MessageBox.Show("Zapis do pliku nie powiódł się.", "Błąd otwarcia pliku", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Designer-created controls; InitializeComponent assigns every one of them.
		/// </summary>
		private MenuStrip menuStrip;
		private ToolStrip toolStrip;
		private StatusStrip statusStrip;
		private ToolStripSeparator toolStripSeparator1;
		private ToolStripSeparator toolStripSeparator2;
		private ToolStripSeparator toolStripSeparator3;
		private ToolStripSeparator toolStripSeparator4;
		private ToolStripSeparator toolStripSeparator5;
		private ToolStripSeparator toolStripSeparator6;
		private ToolStripMenuItem toolStripMenuItem_PrintSetup;
		private ToolStripSeparator toolStripSeparator7;
		private ToolStripSeparator toolStripSeparator8;
		private ToolStripStatusLabel toolStripStatusLabel;
		private ToolStripMenuItem toolStripMenuItem_About;
		private ToolStripMenuItem toolStripMenuItem_TileHorizontal;
		private ToolStripMenuItem menuFile;
		private ToolStripMenuItem toolStripMenuItem_Save;
		private ToolStripMenuItem toolStripMenuItem_SaveAs;
		private ToolStripMenuItem toolStripMenuItem_Print;
		private ToolStripMenuItem toolStripMenuItem_PrintPreview;
		private ToolStripMenuItem toolStripMenuItem_Exit;
		private ToolStripMenuItem menuEdit;
		private ToolStripMenuItem toolStripMenuItem_Undo;
		private ToolStripMenuItem toolStripMenuItem_Redo;
		private ToolStripMenuItem toolStripMenuItem_Cut;
		private ToolStripMenuItem toolStripMenuItem_Copy;
		private ToolStripMenuItem toolStripMenuItem_Paste;
		private ToolStripMenuItem toolStripMenuItem_SelectAll;
		private ToolStripMenuItem menuView;
		private ToolStripMenuItem toolStripMenuItem_ToolBar;
		private ToolStripMenuItem toolStripMenuItem_StateBar;
		private ToolStripMenuItem menuTools;
		private ToolStripMenuItem toolStripMenuItem_Options;
		private ToolStripMenuItem menuWindows;
		private ToolStripMenuItem toolStripMenuItem_NewWindow;
		private ToolStripMenuItem toolStripMenuItem_Cascade;
		private ToolStripMenuItem toolStripMenuItem_TileVertical;
		private ToolStripMenuItem toolStripMenuItem_CloseAll;
		private ToolStripMenuItem toolStripMenuItem_ArrangeIcon;
		private ToolStripMenuItem menuHelp;
		private ToolStripMenuItem toolStripMenuItem_Contents;
		private ToolStripMenuItem toolStripMenuItem_Index;
		private ToolStripMenuItem toolStripMenuItem_Search;

		private ToolStripButton newToolStripButton;
		private ToolStripButton openToolStripButton;
		private ToolStripButton saveToolStripButton;
		private ToolStripButton printToolStripButton;
		private ToolStripButton printPreviewToolStripButton;

		private ToolStripButton helpToolStripButton;

		private ToolTip ToolTip;

        private ToolStripMenuItem toolStripMenuItem_TestParam;
        private ToolStripMenuItem toolStripMenuItem_StartTest;
        private ToolStripStatusLabel toolStripStatusConnection;
        private ToolStripMenuItem toolStripMenuItem_StateRalvirioTest;
        private ToolStripSeparator toolStripSeparator9;
        private ToolStripMenuItem toolStripMenuItem_TimeoutOnOff;
        private ToolStripMenuItem toolStripMenuItem_HoldOnOff;
        private ToolStripSeparator toolStripSeparator10;
        private ToolStripMenuItem toolStripMenuItem_StopTest;
        private ToolStripMenuItem toolStripMenuItem_ClearData;
        private ToolStripSeparator toolStripSeparator11;
        private ToolStripMenuItem toolStripMenuItem_ExportAscii;
        private ToolStripMenuItem toolStripMenuItem_Metrics;
        private ToolStripMenuItem newToolStripMenuItem;
        private ToolStripMenuItem toolStripMenuItem_New;
        private ToolStripMenuItem toolStripMenuItem_NewStats;
        private ToolStripMenuItem toolStripMenuItem_Tara;
        private ToolStripMenuItem toolStripMenuItem_Calib;
        private ToolStripSeparator toolStripSeparator12;
        private ToolStripMenuItem toolStripMenuItem_SetSpeedManual;
        private ToolStripButton newStatsToolStripButton;
        private ToolStripMenuItem openToolStripMenuItem;
        private ToolStripMenuItem toolStripMenuItem_Open;
        private ToolStripMenuItem ToolStripMenuItem_OpenStats;
        private ToolStripButton openStasToolStripButton;

		/// <summary>
		/// The lock covers only reading the field. The collection locks its single operations
		/// itself, so a sequence of operations needs SyncRoot, as StartConnect uses. Only the
		/// communication thread removes items, and every other caller only appends, so the loop's
		/// read of index 0 followed by RemoveAt sees a stable head.
		/// </summary>
		public SynchronizedCollection<SendCommand> SendCommandQueue
		{
			get
			{
				lock (_sendCommandQueue)
				{
					return _sendCommandQueue;
				}
			}
		}

		/// <summary>
		/// As with the queue, the lock covers only returning the reference; operations on the table
		/// itself are not under it.
		/// </summary>
		public SpecialTable<double> TablePosition
		{
			get
			{
				lock (_tablePosition)
				{
					return _tablePosition;
				}
			}
		}

		public SpecialTable<double> TableForce
		{
			get
			{
				lock (_tableForce)
				{
					return _tableForce;
				}
			}
		}

		public SpecialTable<double> TableTime
		{
			get
			{
				lock (_tableTime)
				{
					return _tableTime;
				}
			}
		}

		public SpecialTable<double> TableExtens
		{
			get
			{
				lock (_tableExtens)
				{
					return _tableExtens;
				}
			}
		}

		public SpecialTable<double> TableStress
		{
			get
			{
				lock (_tableStress)
				{
					return _tableStress;
				}
			}
		}

		/// <summary>
		/// Written only on the communication thread. The setter turns changes of the TMS state word
		/// into events on the bound document's CalculateParam, passing TableTime.Count as the
		/// sample index. For example, if the overload flag rises while 120 samples are recorded,
		/// SetThreshold receives 120.
		/// </summary>
		public int State
		{
			get
			{
				lock (_stateLock)
				{
					return _state;
				}
			}
			private set
			{
				lock (_stateLock)
				{
					if (_state != value)
					{
						// Events are recorded only while a test phase runs and a document is
						// bound; otherwise the word is just stored and reported.
						if (TestFase != TestFases.NONE && stateForm.OwnerDocument != null )
						{
							BitVector32 _oldState = new BitVector32(_state);
							BitVector32 _newState = new BitVector32(value);
							// sprawdzanie PreLoadFinish
                            if (_oldState[BitFieldTMSState.bfPreLoadFinish] != _newState[BitFieldTMSState.bfPreLoadFinish] && _newState[BitFieldTMSState.bfPreLoadFinish] == 1)
							{
                                // Fires on the rising edge only, with the current sample count,
                                // position and force.
                                stateForm.OwnerDocument.CalculateParam.SetPreLoadFinish( TableTime.Count , Position , Force );
							}
							// sprawdzanie ForceOverThreshold
                            if (_oldState[BitFieldTMSState.bfOverThreshold] != _newState[BitFieldTMSState.bfOverThreshold] && _newState[BitFieldTMSState.bfOverThreshold] == 1)
							{
                                // Also fires on the rising edge only.
                                stateForm.OwnerDocument.CalculateParam.SetThreshold( TableTime.Count );
							}
							// sprawdzanie BreakDetect
                            if (_newState[BitFieldTMSState.bfBreak] == 1)
							{
                                // Break and Break90 are tested on the new level, not on an edge,
                                // so every later state change while either flag stays set calls
                                // SetBreak again with the force of that moment.
                                stateForm.OwnerDocument.CalculateParam.SetBreak( Force );
							}
							if (_newState[BitFieldTMSState.bfBreak90] == 1)
							{
                                stateForm.OwnerDocument.CalculateParam.SetBreak(Force);
							}
							// sprawdzanie Timeout
                            if (_oldState[BitFieldTMSState.bfMainTimeout] != _newState[BitFieldTMSState.bfMainTimeout])
							{
                                // The rising edge marks the TIMEOUT phase and queues the "Timeout"
                                // report that opens the question in ServeTimeout; the falling edge
                                // clears the phase.
                                if (_newState[BitFieldTMSState.bfMainTimeout] == 1)
								{
									TestSpecialFase = TestSpecialFases.TIMEOUT;
									_backgroundComm.ReportProgress(0, "Timeout");
                                    stateForm.OwnerDocument.CalculateParam.SetTimeoutOn( TableTime.Count );
								}
								else
								{
									TestSpecialFase = TestSpecialFases.NONE;
                                    stateForm.OwnerDocument.CalculateParam.SetTimeoutOff( TableTime.Count );
								}
							}
							// sprawdzanie Hold
                            if (_oldState[BitFieldTMSState.bfHold] != _newState[BitFieldTMSState.bfHold])
							{
                                // Hold works like timeout, but it does not ask the user anything.
                                if (_newState[BitFieldTMSState.bfHold] == 1)
								{
									TestSpecialFase = TestSpecialFases.HOLD;
                                    stateForm.OwnerDocument.CalculateParam.SetHoldOn( TableTime.Count );
								}
								else
								{
									TestSpecialFase = TestSpecialFases.NONE;
                                    stateForm.OwnerDocument.CalculateParam.SetHoldOff(TableTime.Count);
								}
							}
						}
						// The old value is replaced only after the comparisons, because they need
						// both words.
						_state = value;
						_backgroundComm.ReportProgress(0, "State");
					}
				}
			}
		}

		/// <summary>
		/// Written by MainTest for every frame, with the sign already adjusted, and read when
		/// position tables grow.
		/// </summary>
		public double Position
		{
			get
			{
				lock (_positionLock)
				{
					return _position;
				}
			}
			set
			{
				lock (_positionLock)
				{
					if (_position != value)
					{
						_position = value;
					}
				}
			}
		}

		public double Force
		{
			get
			{
				lock (_forceLock)
				{
					return _force;
				}
			}
			set
			{
				lock (_forceLock)
				{
					if (_force != value)
					{
						_force = value;
					}
				}
			}
		}

		/// <summary>
		/// These speeds have no lock and raise no report; only GetManualV reads them, after its
		/// wait.
		/// </summary>
		public double ManualVNormal
		{
			get
			{
				return _manualVNormal;
			}
			set
			{
				_manualVNormal = value;
			}
		}

		public double ManualVMax
		{
			get
			{
				return _manualVMax;
			}
			set
			{
				_manualVMax = value;
			}
		}

		/// <summary>
		/// Raises a progress report on every change and counts a cycle each time the point leaves
		/// 3. For example, the sequence 1, 2, 3, 0 adds one to NCycle at the change from 3 to 0.
		/// </summary>
		public int CyclicPoint
		{
			get
			{
				lock (_cyclicPointLock)
				{
					return _cyclicPoint;
				}
			}
			set
			{
				lock (_cyclicPointLock)
				{
					if (_cyclicPoint != value)
					{
						// NCycle is changed while the cyclic point lock is held; its own setter
						// takes only the NCycle lock.
						if (_cyclicPoint == 3) NCycle += 1;
						_cyclicPoint = value;
						_backgroundComm.ReportProgress(0, "CyclicPoint");
					}
				}
			}
		}

		public int NCycle
		{
			get
			{
				lock (_nCycleLock)
				{
					return _nCycle;
				}
			}
			set
			{
				lock (_nCycleLock)
				{
					if (_nCycle != value)
					{
						_nCycle = value;
						_backgroundComm.ReportProgress(0, "NCycle");
					}
				}
			}
		}

		/// <summary>
		/// Raises no report of its own; the UI learns about hold and timeout through the state
		/// report that follows.
		/// </summary>
		public TestSpecialFases TestSpecialFase
		{
			get
			{
				lock (_testSpecialFaseLock)
				{
					return _testSpecialFase;
				}
			}
			set
			{
				lock (_testSpecialFaseLock)
				{
					_testSpecialFase = value;
				}
			}
		}

		/// <summary>
		/// Every assignment reports, even of an unchanged value, so the menus are recomputed each
		/// time.
		/// </summary>
		public TestFases TestFase
		{
			get
			{
				lock (_testFaseLock)
				{
					return _testFase;
				}
			}
			set
			{
				lock (_testFaseLock)
				{
					_testFase = value;
					_backgroundComm.ReportProgress(0, "TestFase");
				}
			}
		}

		/// <summary>
		/// Raises no report; it is read by the frame decoder and the command builders, and returned
		/// by GetForceSensor.
		/// </summary>
		public CommandDef.ForceSensor ForceSensor
		{
			get
			{
				lock (_forceSensorLock)
				{
					return _forceSensor;
				}
			}
			set
			{
				lock (_forceSensorLock)
				{
					_forceSensor = value;
				}
			}
		}

		/// <summary>
		/// Has no lock: the communication thread reads and writes it in the loop and in the error
		/// path of LastError.
		/// </summary>
		WaitForRespondes WaitForResponde
		{
			get
			{
				return _waitForResponde;
			}
			set
			{
				_waitForResponde = value;
			}
		}

		/// <summary>
		/// Every assignment reports, so the status icon follows even repeated CONNECTING states.
		/// </summary>
		public ConnectionStates ConnectionState
		{
			get
			{
				lock (_connectionStateLock)
				{
					return _connectionState;
				}
			}
			set
			{
				lock (_connectionStateLock)
				{
					_connectionState = value;
					_backgroundComm.ReportProgress(0, "ConnectionState");
				}
			}
		}

		/// <summary>
		/// Setting NONE only reports. Any other value is a communication failure: it resets the
		/// loop mode, writes a diagnostic line, and shuts the socket, which sets the connection
		/// state to DISCONNECTED so the next loop pass reconnects.
		/// </summary>
		public LastErrors LastError
		{
			get
			{
				lock (_lastErrorLock)
				{
					return _lastError;
				}
			}
			set
			{
				lock (_lastErrorLock)
				{
					_lastError = value;
					// Returns while still inside the lock, so NONE never reaches the teardown
					// below.
					if (_lastError == LastErrors.NONE)
					{
						_backgroundComm.ReportProgress(0, "LastError");
						return;
					}
				}
				// The teardown runs after the lock is released, and that teardown itself reports
				// several property changes.
				MainCommunicationError();
				_backgroundComm.ReportProgress(0, "LastError");
				Console.WriteLine("Błąd: " + _lastError + " @WAIT_FOR_" + WaitForResponde +
				(_lastSend != null ? " @LastSendOrderTMS=" + _lastSend.OrderTMS : "" ) +
				(_lastReceive != null ? " @LastReceiveOrderTMS=" + _lastReceive.Order : "" ) +
				" @TestFase=" + TestFase +
				" @TestSpecialFase=" + TestSpecialFase
				);
				// The error stays set until StartConnect resets it on the next successful
				// connection, so UI handlers that check it after a blocking query see it.
				StopConnect();
			}
		}

		/// <summary>
		/// These five handlers run on the thread that grows the table, so they only pass the event
		/// on through ReportProgress with a fixed code per table.
		/// </summary>
		void Table_TableGrowPosition10(object sender, TableGrowEventArgs<double> ea)
		{
			_backgroundComm.ReportProgress(10, ea);
		}

		void Table_TableGrowForce20(object sender, TableGrowEventArgs<double> ea)
		{
			_backgroundComm.ReportProgress(20, ea);
		}

		void Table_TableGrowTime30(object sender, TableGrowEventArgs<double> ea)
		{
			_backgroundComm.ReportProgress(30, ea);
		}

		void Table_TableGrowExtens40(object sender, TableGrowEventArgs<double> ea)
		{
			_backgroundComm.ReportProgress(40, ea);
		}

		void Table_TableGrowStress50(object sender, TableGrowEventArgs<double> ea)
		{
			_backgroundComm.ReportProgress(50, ea);
		}

		/// <summary>
		/// Makes every table report growth, so the UI receives samples still pending. It runs at
		/// the end of a TEST phase, both on error and in MainTest.
		/// </summary>
		private void OnChangeAllTables()
		{
			TablePosition.OnTableGrow();
			TableForce.OnTableGrow();
			TableExtens.OnTableGrow();
			TableStress.OnTableGrow();
			TableTime.OnTableGrow();
		}

		/// <summary>
		/// Empties all five tables. MainTest calls it when a test starts and again when recording
		/// of the real samples begins.
		/// </summary>
		private void ClearAllTables()
		{
			TablePosition.Clear();
			TableForce.Clear();
			TableTime.Clear();
			TableExtens.Clear();
			TableStress.Clear();
		}

		/// <summary>
		/// Builds a blocking TCP socket with a 1000 ms receive timeout, so a missing reply makes
		/// Receive throw within a second and ReceiveResponde turns that into a RECEIVE error.
		/// </summary>
		private void InitSocket()
		{
			if (_socket != null) _socket.Close();
			_socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
			_socket.ReceiveTimeout = 1000;
			_socket.Blocking = true;
			_socket.ReceiveBufferSize = 393216;
		}

		/// <summary>
		/// Errors while closing are ignored, and the state always ends as DISCONNECTED, which makes
		/// MainCommunication call StartConnect on its next pass.
		/// </summary>
		private void StopConnect()
		{
			if (_socket.Connected)
			{
				try
				{
					_socket.Shutdown(SocketShutdown.Both);
					_socket.Disconnect(false);
					_socket.Close();
				}
				catch (Exception)
				{
				}
			}
			// An unconnected socket is left open here; InitSocket closes it before the next
			// attempt.
			ConnectionState = ConnectionStates.DISCONNECTED;
		}

		/// <summary>
		/// Runs on the communication thread. For each resolved address it tries to connect to the
		/// configured TMS endpoint and sends the init frame. The first success resets the link
		/// state, drains the queue and queues coefficient reads for all four sensors.
		/// </summary>
		private void StartConnect()
		{
			InitSocket();
			ConnectionState = ConnectionStates.CONNECTING;
			try
			{
				// Only the count of returned addresses matters here, because the connect call
				// below ignores the loop variable.
				IPAddress[] ipAddres = Dns.GetHostAddresses(@"");
				foreach (IPAddress ip in ipAddres)
				{
					Console.WriteLine("{0}", ip);
					try
					{
						// The host comes from the TMS_ADDRESS environment variable, with a
						// built-in fallback.
						_socket.Connect(Environment.GetEnvironmentVariable("TMS_ADDRESS") ?? "192.168.0.20", 5001);
						Console.WriteLine("{0}:{1} Socket jest połączony!",
							((IPEndPoint)_socket.LocalEndPoint).Address,
							((IPEndPoint)_socket.LocalEndPoint).Port);
					}
					catch (Exception)
					{
						// A failed connect waits one second before the next attempt, so a missing
						// TMS does not spin the thread.
						Thread.Sleep(1000);
						continue;
					}
					SendCommand scInit = new SendCommand();
					scInit.InitHost();
					// A failed init send has already set SEND through LastError, which runs the
					// error teardown before the next attempt.
					if (!SendNoResponde(scInit))
					{
						continue;
					}
					Thread.Sleep(1000);
					// The error, the loop mode and the last frames are reset before the state is
					// reported as CONNECTED, so the menus never see a connected link with a stale
					// error.
					LastError = LastErrors.NONE;
					WaitForResponde = WaitForRespondes.NOTHING;
					ConnectionState = ConnectionStates.CONNECTED;
					_lastReceive = null;
					_lastSend = null;
					_keepAliveSend = Environment.TickCount;
					// Requests dropped here release the threads waiting for their answer.
					lock (SendCommandQueue.SyncRoot)
					{
						foreach (SendCommand queued in SendCommandQueue) queued.SynchroImmediateAnswer.Set();
						SendCommandQueue.Clear();
					}
					// After the pause, the four coefficient reads are queued; the loop sends them
					// in order once StartConnect returns.
					Thread.Sleep(2000);
					GetCoeff(CommandDef.ForceSensor.FS100N);
					GetCoeff(CommandDef.ForceSensor.FS1kN);
					GetCoeff(CommandDef.ForceSensor.FS10kN);
					GetCoeff(CommandDef.ForceSensor.FS100kN);
					return;
				}
			}
			catch (Exception)
			{
				StopConnect();
			}

			ConnectionState = ConnectionStates.DISCONNECTED;
		}

		/// <summary>
		/// A successful send also restarts the keep-alive timer. Any exception sets SEND, which
		/// tears the connection down, and returns false.
		/// </summary>
		private bool SendNoResponde(SendCommand sc)
		{
			try
			{
				_socket.Send(sc.BufferOut);
				_lastSend = sc;
				_keepAliveSend = Environment.TickCount;
				return true;
			}
			catch (Exception)
			{
				LastError = LastErrors.SEND;
				return false;
			}
		}

		/// <summary>
		/// Reads exactly one frame of fixed length. A short read gives RECEIVE, a frame that
		/// ReceiveCommand does not accept gives BROKEN, and a receive timeout or socket exception
		/// gives RECEIVE.
		/// </summary>
		private bool ReceiveResponde(out ReceiveCommand rc)
		{
			rc = null;
			try
			{
				byte[] bufferIn = ReceiveCommand.MakeBuffer();
				// A frame may arrive in several segments, so reading goes on until it is whole.
				int received = 0, count;
				while (received < bufferIn.Length && (count = _socket.Receive(bufferIn, received, bufferIn.Length - received, SocketFlags.None)) > 0)
					received += count;
				// Fewer bytes than a frame means Receive returned 0, which happens when the peer
				// closes the connection before the frame is complete.
				if (received != bufferIn.Length)
				{
					LastError = LastErrors.RECEIVE;
					return false;
				}
				// The frame is decoded with the sensor known at this moment.
				rc = new ReceiveCommand(bufferIn, ForceSensor);
				if (!rc.IsReady)
				{
					LastError = LastErrors.BROKEN;
					return false;
				}
				_lastReceive = rc;
				return true;
			}
			catch (Exception)
			{
				LastError = LastErrors.RECEIVE;
				return false;
			}
		}

		/// <summary>
		/// Sends a request and reads one reply, which must answer that request according to
		/// CheckOrders; a mismatch sets UNEXPECTED.
		/// </summary>
		private bool SendWithResponde(SendCommand sc, out ReceiveCommand rc)
		{
			rc = null;

			if (!SendNoResponde(sc))
			{
				return false;
			}

			// Oczekiwanie na odpowiedż netto 1 sekunda
			try
			{
				if (!ReceiveResponde(out rc))
				{
					return false;
				}
				// A reply of the wrong kind is treated as a broken dialogue, and setting the error
				// closes the connection.
				if (!CheckOrders(sc.OrderTMS, rc.Order))
				{
					LastError = LastErrors.UNEXPECTED;
					return false;
				}
				return true;
			}
			catch (Exception)
			{
				LastError = LastErrors.SEND;
				return false;
			}
		}

		/// <summary>
		/// Accepts only four request and reply pairs; any other request, or the right request with
		/// another reply, returns false.
		/// </summary>
		private bool CheckOrders(SendCommand.SubOrderTMS sc, ReceiveCommand.OrderCode rc)
		{
			if (sc == SendCommand.SubOrderTMS.GETFBRIDGE && rc == ReceiveCommand.OrderCode.FBRIDGE) return true;
			else if ( sc == SendCommand.SubOrderTMS.GETMANUALV && rc == ReceiveCommand.OrderCode.MANUALV ) return true;
			else if (sc == SendCommand.SubOrderTMS.GETSTATE && rc == ReceiveCommand.OrderCode.STATE) return true;
            else if (sc == SendCommand.SubOrderTMS.GETCOEFF && rc == ReceiveCommand.OrderCode.COEFF) return true;
			else return false;
		}

		/// <summary>
		/// Returns the loop to request mode and ends any running test phase. Samples of a TEST
		/// phase are pushed to the UI first, so they are not left behind.
		/// </summary>
		private void MainCommunicationError()
		{
			WaitForResponde = WaitForRespondes.NOTHING;
			if (TestFase != TestFases.NONE)
			{
				if (TestFase == TestFases.TEST)
					OnChangeAllTables();
				TestFase = TestFases.NONE;
			}

		}

		/// <summary>
		/// One pass of the loop. With no connection it only connects. In request mode it polls or
		/// sends one queued command and handles its reply. In streaming mode it forwards at most
		/// one control command and reads at most one frame.
		/// </summary>
		private void MainCommunication()
		{
			// StartConnect
			if (ConnectionState != ConnectionStates.CONNECTED)
			{
				// Returns after the attempt, so a fresh connection is used only from the next pass
				// on.
				StartConnect();
				return;
			}

			ReceiveCommand rc;
			SendCommand sc;

			// Obsługa normalnego komunikacji aplikacji z TMS-em
			if (WaitForResponde == WaitForRespondes.NOTHING)
			{
				// In request mode the TMS should not send anything unasked, so any waiting byte
				// counts as an UNEXPECTED error.
				if (_socket.Available != 0)
				{
					LastError = LastErrors.UNEXPECTED;
					return;
				}
				if (SendCommandQueue.Count == 0)
				{
					// after keepalive - get state
					if (Environment.TickCount - _keepAliveSend > _keepAliveLimit)
					{
						// After 5000 ms of idle time a state poll is sent. Its command is built
						// outside the queue, so setting its event wakes nobody.
						sc = GetState();
						if (!SendWithResponde(sc, out rc))
						{
							sc.SynchroImmediateAnswer.Set();
							return;
						}
						State = rc.State;
						sc.SynchroImmediateAnswer.Set();
						return;
					}
					// An idle pass sleeps 500 ms, so the thread does not spin while nothing is
					// queued.
					Thread.Sleep(500);
					return;
				}
				// Commands are handled in queue order, one per pass.
				sc = SendCommandQueue[0];
				SendCommandQueue.RemoveAt(0);
				// Commands that make sense only while streaming are dropped in request mode
				// without a signal; none of their senders wait for a reply.
				if (sc.OrderTMS == SendCommand.SubOrderTMS.HOLDOFF || sc.OrderTMS == SendCommand.SubOrderTMS.NONE || sc.OrderTMS == SendCommand.SubOrderTMS.STOP || sc.OrderTMS == SendCommand.SubOrderTMS.TIMEOUTOFF)
				{
					return;
				}
				else
					// rozpoczęcie testu
					if (sc.TestStart)
				{
					// The cyclic point is reset before the start frame is sent, so the cycle
					// counting of the previous test cannot carry over.
					CyclicPoint = 0;
					if (SendNoResponde(sc))
					{
						// From here on, each pass reads DATASTREAM frames until the stream ends or
						// an error occurs.
						WaitForResponde = WaitForRespondes.SAMPLE;
						return;
					}
					else
					{
						// LastError ustawiane w środku SendNoResponde();
						return;
					}
				}
				else
					// set coeff
					if (sc.OrderTMS == SendCommand.SubOrderTMS.SETCOEFF || sc.OrderTMS == SendCommand.SubOrderTMS.SETMANUALV)
				{
					// These writes get no reply and no signal, so their callers must not wait on
					// them.
					SendNoResponde(sc);
					return;
				}
				else
				{
					// pozostale ramki
					if (!SendWithResponde(sc, out rc))
					{
						// The waiter is released even when the exchange fails, so callers such as
						// GetForceSensor wake up and must check LastError.
						sc.SynchroImmediateAnswer.Set();
						return;
					}
					// The reply's content is stored before the signal below, so the woken caller
					// reads the new value.
					if (rc.Order == ReceiveCommand.OrderCode.STATE)
						State = rc.State;
					if (rc.Order == ReceiveCommand.OrderCode.FBRIDGE)
						ForceSensor = rc.ForceSensor;
					if (rc.Order == ReceiveCommand.OrderCode.MANUALV)
					{
						ManualVNormal = rc.ManualVnormal;
						ManualVMax = rc.ManualVmax;
					}
					sc.SynchroImmediateAnswer.Set();
					return;
				}
			}
			else
			{
				// obsługa zwykłego odbierania bieżącego stanu
				// send request
				if (SendCommandQueue.Count != 0)
				{
					// While streaming, a command other than HOLDOFF, STOP or TIMEOUTOFF is
					// dropped, but its waiter is released so a blocked UI call returns.
					sc = SendCommandQueue[0];
					SendCommandQueue.RemoveAt(0);
					if (sc.OrderTMS != SendCommand.SubOrderTMS.HOLDOFF
						&& sc.OrderTMS != SendCommand.SubOrderTMS.STOP
						&& sc.OrderTMS != SendCommand.SubOrderTMS.TIMEOUTOFF)
					{
						sc.SynchroImmediateAnswer.Set();
						return;
					}
					// just cancel hold when no holded
					if (sc.OrderTMS == SendCommand.SubOrderTMS.HOLDOFF && TestSpecialFase != TestSpecialFases.HOLD)
					{
						return;
					}
					// just cancel timeout when no holded
					if (sc.OrderTMS == SendCommand.SubOrderTMS.TIMEOUTOFF && TestSpecialFase != TestSpecialFases.TIMEOUT)
					{
						return;
					}
					// After the command is sent, the loop mode records which control command is in
					// progress, and frames are still read in the same pass.
					if (!SendNoResponde(sc)) return;
					if (sc.OrderTMS == SendCommand.SubOrderTMS.HOLDOFF)
						WaitForResponde = WaitForRespondes.HOLDOFF;
					if (sc.OrderTMS == SendCommand.SubOrderTMS.TIMEOUTOFF)
						WaitForResponde = WaitForRespondes.TIMEOUTOFF;
					if (sc.OrderTMS == SendCommand.SubOrderTMS.STOP)
						WaitForResponde = WaitForRespondes.STOP;
				}
				// continue
				if (_socket.Available < ReceiveCommand.BUFFERSIZE)
				{
					// With less than a full frame waiting, the link counts as dead once 5000 ms
					// pass since the last frame.
					if (Environment.TickCount - _keepAliveSend > _keepAliveLimit)
					{
						LastError = LastErrors.TIMEOUT;
						return;
					}
					return;
				}
				if (!ReceiveResponde(out rc))
				{
					return;
				}
				// Only DATASTREAM frames are valid while streaming; anything else ends the
				// connection.
				if (rc.Order != ReceiveCommand.OrderCode.DATASTREAM)
				{
					LastError = LastErrors.UNEXPECTED;
					return;
				}
				// Each valid frame restarts the keep-alive timer, which the check above measures
				// from.
				_keepAliveSend = Environment.TickCount;
				MainTest(rc);
			}
		}

		/// <summary>
		/// Handles one streamed frame. It stores force and position, publishes the state word, and
		/// advances the test phase through NONE, AFTERORDER, PRELOAD, TEST and RETURN; samples are
		/// recorded only in TEST. It needs a bound document, which the start handlers set before
		/// they queue a start.
		/// </summary>
		private void MainTest(ReceiveCommand rc)
		{
			Force = rc.Force;
			// With downward movement the position is negated, so a raw 2.5 is stored as -2.5.
			Position = rc.Position * (stateForm.OwnerDocument.UserTestParam.DirectionOfMove == Direction.Down ? -1.0 : 1.0);
			BitVector32 _receivedState = new BitVector32(rc.State);
			// Jeżeli test zaczał się od PreLoad
			if (stateForm.OwnerDocument.UserTestParam.TypeTestParam.IsPreLoadActivate && _receivedState[BitFieldTMSState.bfPreLoadFinish] != 1)
			{
				// While a configured preload has not finished, the pending bit is forced on, so
				// the State setter and the state window treat the preload as running.
				_receivedState[BitFieldTMSState.bfPreLoadIsPending] = 1;
			}
			// State is set before any phase change or sample, so an edge found in this frame is
			// recorded with the sample count from before this frame. The first frame after a start
			// finds NONE, resets the tables and NCycle, and records nothing.
			State = _receivedState.Data;
			// jezeli test nie pracuje
			if (TestFase == TestFases.NONE)
			{
				// ustaw drugi pomiar jako test po orderach
				TestFase = TestFases.AFTERORDER;
				// wyzeruj licznik pomiarow
				_countAfterOrder = 0;
				// The previous test's samples go now, so that a state change in the first frames
				// records an index of this test.
				ClearAllTables();
				// aktualny NCycle
				NCycle = 0;
			}
			else
			{
				// Obsluga NORMALNEGO testu
				// Domyślny kolejny krok - kontynuacja TEST
				TestFases nextStep = TestFases.TEST;
				// Jezeli w trakcie testu
				if (TestFase == TestFases.AFTERORDER)
				{
					_countAfterOrder++;
					// Discards the frames right after the start. Frame 1 sets AFTERORDER with the
					// count at 0, frames 2 to 56 raise it to 55, and frame 56 switches phase, so
					// recording begins with frame 57 at the earliest.
					if (_countAfterOrder >= _countAfterOrderLimit)
					{
						// Anything gathered during the discarded frames is removed before the real
						// phase begins.
						ClearAllTables();
						if (stateForm.OwnerDocument.UserTestParam.TypeTestParam.IsPreLoadActivate && _receivedState[BitFieldTMSState.bfPreLoadFinish] != 1)
						{
							_receivedState[BitFieldTMSState.bfPreLoadIsPending] = 1;
							State = _receivedState.Data;
							TestFase = TestFases.PRELOAD;
						}
						else
							TestFase = TestFases.TEST;
					}
				}
				else
				{
					if (TestFase == TestFases.PRELOAD)
					{
                        // Jeżeli preload wykonano
                        if (_receivedState[BitFieldTMSState.bfPreLoadFinish] == 1)
						{
							// After this clear the same frame falls through to the TEST block
							// below, so the frame that ends the preload is the first one recorded.
							ClearAllTables();
							TestFase = TestFases.TEST;
						}
					}
					// Jezeli proces sie zakonczyl
					if (rc.IsProcessEnd)
					{
						// Jezeli to jest NORMAL-AsFastAsPossible -> rozpocznij RETURN
						if (_receivedState[BitFieldTMSState.bfServoWork] == 1)
						{
							// With the servo still running at process end, TEST moves to RETURN
							// after this frame's sample is stored.
							if (TestFase == TestFases.TEST) nextStep = TestFases.RETURN;
						}
						// Jezeli to jest SETL0 -> odłóż próbkowanie i ustaw koniec testu
						if (_receivedState[BitFieldTMSState.bfServoWork] == 0)
						{
							// With the servo stopped the stream ends. A TEST phase records this
							// last sample first; other phases end at once.
							WaitForResponde = WaitForRespondes.NOTHING;
							if (TestFase == TestFases.TEST) nextStep = TestFases.NONE;
							else TestFase = TestFases.NONE;
						}
					}
					// Jezeli to jest NORMAL-AsFastAsPossible
					if (TestFase == TestFases.RETURN)
					{
						// Jezeli SERVO sie wyłączyło -> koniec zdejmowanej próbki
						if (_receivedState[BitFieldTMSState.bfServoWork] == 0)
						{
							// The return movement ends when the servo stops, and the loop then
							// goes back to request mode.
							WaitForResponde = WaitForRespondes.NOTHING;
							TestFase = TestFases.NONE;
						}
					}
					// Jezeli test TEST
					if (TestFase == TestFases.TEST)
					{
						// rejestracja punktu cyklicznego
						if (stateForm.OwnerDocument.UserTestParam.TypeTestParam.IsCyclicTest)
							CyclicPoint = rc.CyclicPoint;
						// normalne próbkowanie
						TableForce.Add(Force);
						TablePosition.Add(Position);
						// Extension and stress are the same sample scaled by the document's
						// coefficients.
						TableExtens.Add(Position * stateForm.OwnerDocument.UserTestParam.CoeffExtens);
						TableStress.Add(Force * stateForm.OwnerDocument.UserTestParam.CoeffStress);
						// Time is the position sample count divided by CommandDef.FAQUS, taken
						// after this frame's position has been added.
						TableTime.Add(
							TablePosition.Count / CommandDef.FAQUS,
						false);
						// Obsluga statystyk
						if (stateForm.OwnerDocument.CalculateParam != null) stateForm.OwnerDocument.CalculateParam.CalculatePerSample(TableTime.Count, Position, Force);
						// CalculatePerSample runs between the Add with false and this call, so it
						// receives TableTime.Count as it stands before the increment.
						TableTime.IncIndAfterAdd();
						// Jezeli ustawiony nastepny krok - update control at end of set
						if (nextStep != TestFases.TEST)
						{
							// At phase end every table reports before the phase changes, so the UI
							// has all samples when TestFase is reported.
							OnChangeAllTables();
							TestFase = nextStep;
						}
					}
				}
			}
		}

		// StartTest - SETL0
		public void StartSetL0(TestParams testParam)
		{
			// The start methods only queue a frame built with the current sensor; the loop sends
			// it and switches to streaming mode if the frame is a test start.
			SendCommand sc = new SendCommand(ForceSensor);
			sc.TestSetL0(testParam);
			SendCommandQueue.Add(sc);
		}

		// StartTest - Normal
		public void StartNormalTest(TestParams testParam, double FE1, double FE2)
		{
			// Builds the start frame from testParam alone.
			SendCommand sc = new SendCommand(ForceSensor);
			sc.Test(testParam);
			SendCommandQueue.Add(sc);
		}

		// StartTest - CyclicTest
		public void StartCyclicTest(TestParams testParam)
		{
			SendCommand sc = new SendCommand(ForceSensor);
			sc.TestCyclic(testParam);
			SendCommandQueue.Add(sc);
		}

		/// <summary>
		/// Builds a state request without queuing it; MainCommunication sends it directly as the
		/// keep-alive poll.
		/// </summary>
		public SendCommand GetState()
		{
			SendCommand sc = new SendCommand();
			sc.GetState();
			return sc;
		}

		/// <summary>
		/// HOLDOFF, TIMEOUTOFF and STOP are only queued here; the loop sends them only while
		/// streaming.
		/// </summary>
		public void HoldOFF()
		{
			SendCommand sc = new SendCommand(ForceSensor);
			sc.HoldOFF();
			SendCommandQueue.Add(sc);
		}

		/// <summary>
		/// cont is passed to the frame builder; ServeTimeout passes the user's answer, and the menu
		/// item passes true.
		/// </summary>
		public void TimeoutOFF( bool cont )
		{
			SendCommand sc = new SendCommand(ForceSensor);
			sc.TimeoutOFF( cont );
			SendCommandQueue.Add(sc);
		}

		public void StopTest()
		{
			SendCommand sc = new SendCommand(ForceSensor);
			sc.StopTest();
			SendCommandQueue.Add(sc);
		}

		/// <summary>
		/// Blocks the caller until the loop handles the request, then returns ForceSensor, which an
		/// FBRIDGE reply has updated. After a failure it returns the previous value and LastError
		/// is set. It must not be called on the communication thread, which is the one that signals
		/// the event.
		/// </summary>
		public CommandDef.ForceSensor GetForceSensor()
		{
			SendCommand sc = new SendCommand();
			sc.GetForceSensor();
			SendCommandQueue.Add(sc);
			// Also released when StartConnect drains the queue, so a request pending across a
			// reconnect does not hang.
			sc.SynchroImmediateAnswer.WaitOne();
			return ForceSensor;
		}

		/// <summary>
		/// Queues a force measurement frame built from the given parameters; the loop decides how
		/// to send it from its order and start flag.
		/// </summary>
		public void StartMeasure(TestParams testParam)
		{
			SendCommand sc = new SendCommand(ForceSensor);
			sc.MeasureForce(testParam);
			SendCommandQueue.Add(sc);
		}

		/// <summary>
		/// Queues a calibration frame built the same way.
		/// </summary>
		public void StartCalib(TestParams testParam)
		{
			SendCommand sc = new SendCommand(ForceSensor);
			sc.Calibration(testParam);
			SendCommandQueue.Add(sc);
		}

		/// <summary>
		/// Builds the request for the given sensor, not for the current one, so StartConnect can
		/// query all four sensors in turn.
		/// </summary>
		public void GetCoeff(CommandDef.ForceSensor fs)
		{
			SendCommand sc = new SendCommand(fs);
			sc.GetCoeff();
			SendCommandQueue.Add(sc);
		}

		/// <summary>
		/// Sends the coefficients from CommandDef.GetA and CommandDef.GetB; if the built frame is a
		/// SETCOEFF, the loop sends it without a reply or a signal.
		/// </summary>
		public void SetCoeff()
		{
			SendCommand sc = new SendCommand();
            sc.SetCoeff( CommandDef.GetA , CommandDef.GetB );
			SendCommandQueue.Add(sc);
		}

		/// <summary>
		/// Blocks like GetForceSensor and returns the speeds from the MANUALV reply, or the
		/// previous values after a failure.
		/// </summary>
		public void GetManualV(out double vnormal, out double vmax)
		{
			SendCommand sc = new SendCommand();
			sc.GetManualV();
			SendCommandQueue.Add(sc);
			sc.SynchroImmediateAnswer.WaitOne();
			vnormal = ManualVNormal;
			vmax = ManualVMax;
		}

		/// <summary>
		/// The first argument carries the normal speed.
		/// </summary>
		public void SetManualV(double vmin, double vmax)
		{
			SendCommand sc = new SendCommand();
			sc.SetManualV(vmin,vmax);
			SendCommandQueue.Add(sc);
		}

		/// <summary>
		/// Matches the SetMetric method of both document kinds, so the metrics handler can write
		/// back through one delegate.
		/// </summary>
		delegate void delSetMetric( string tester , string material , string organization , string comment );

	}
}
