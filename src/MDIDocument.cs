using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace RalneLio
{
	/// <summary>
	/// Base of the documents; keeps the windows (MDIChild) that show the document.
	/// </summary>
	[Serializable()]
	public class MDIDocument : IDeserializationCallback
	{
		protected string name = "";
		private string _filePath = "";
		private bool _isSaved = true;

		/// <summary>
		/// Windows showing this document; not serialized, created again after loading.
		/// </summary>
		[NonSerialized()]
		protected List<MDIChild> listChild;

		public MDIDocument()
		{
			listChild = new List<MDIChild>();
			Init();
		}

		/// <summary>
		/// Runs after the whole object graph is read back, so Init sees every loaded field.
		/// </summary>
		void IDeserializationCallback.OnDeserialization(object sender)
		{
			listChild = new List<MDIChild>();
			Init();
		}

		/// <summary>
		/// Called at the end of the constructor and after deserialization.
		/// </summary>
		protected virtual void Init()
		{
		}

		public virtual void AddChild(MDIChild ch)
		{
			listChild.Add(ch);
			ch.Text = name;
			ch.InternalSetDocument(this);
		}

		public void RemoveChild(MDIChild ch)
		{
			listChild.Remove(ch);
		}

		public virtual void Clear()
		{
			IsSaved = false;
		}

		/// <summary>
		/// A window may close without asking when the document is saved or another window still
		/// shows it.
		/// </summary>
		public bool CanCloseChild(CloseReason reason)
		{
			return IsSaved || listChild.Count > 1;
		}

		/// <summary>
		/// Moves every window of from to the document to.
		/// </summary>
		public static void MigrateChildList(MDIDocument from, MDIDocument to)
		{
			List<MDIChild> children = new List<MDIChild>(from.listChild);
			from.listChild.Clear();
			foreach (MDIChild ch in children)
				to.AddChild(ch);
		}

		/// <summary>
		/// Name of the document, shown as the title of each of its windows.
		/// </summary>
		[XmlIgnore]
		public string Name
		{
			get { return name; }
			set
			{
				name = value;
				foreach (MDIChild ch in listChild)
					ch.Text = name;
			}
		}

		/// <summary>
		/// Path of the file; "" for a new document. Setting it names the document after the file
		/// and marks it saved.
		/// </summary>
		[XmlIgnore]
		public string FilePath
		{
			get { return _filePath; }
			set
			{
				_filePath = value;
				Name = Path.GetFileName(value);
				IsSaved = true;
			}
		}

		[XmlIgnore]
		public bool IsSaved
		{
			get { return _isSaved; }
			set { _isSaved = value; }
		}
	}
}
