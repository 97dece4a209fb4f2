/*
 * Child window tied to one MDIDocument. The constructors hook the closing events, run the virtual
 * CreateChild and CreateDocument hooks, and register the form with its document. On closing it
 * asks the document whether it may close and offers to save when it may not. Once closed, it
 * removes itself from the document's child list.
 */
using System.Windows.Forms;

namespace RalneLio
{
    public class MDIChild : Form
    {
        /// <summary>
        /// This must be set before the form closes, since both close handlers dereference it.
        /// </summary>
        protected MDIDocument _document;

        private void InitComponent()
        {
            this.FormClosed += new FormClosedEventHandler(this.Child_FormClosed);
            this.FormClosing += new FormClosingEventHandler(this.Child_FormClosing);
        }
        public MDIChild()
        {
            InitComponent();
            // The virtual hooks run from the base constructor, so an override runs before the body
            // of a derived constructor.
            CreateChild();
            CreateDocument();
        }

        public MDIChild(MDIDocument doc)
        {
            InitComponent();
            CreateChild();
            _document = doc;
            _document.AddChild(this);
        }
        public void RegisterDocument(MDIDocument doc)
        {
            _document = doc;
            _document.AddChild(this);
        }
        public virtual void CreateDocument()
        {
        }

        public virtual void CreateChild()
        {
        }
        internal void InternalSetDocument(MDIDocument doc)
        {
            _document = doc;
            // The field is stored first, so a SetDocument override already sees the new document
            // through Document.
            this.SetDocument(doc);
        }
        public virtual void SetDocument(MDIDocument doc)
        {
        }

        public void Child_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (!_document.CanCloseChild(e.CloseReason))
            {
                DialogResult dr = MessageBox.Show("Czy chcesz zapisać zmiany w pliku " + Document.Name + "?", "Aplikacja RalvirioTest",
               MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning);

                switch (dr)
                {
                    case DialogResult.Yes:
                        // Statistics documents are saved through SaveStats and all others through
                        // Save; a false result cancels the close.
                        if (!(Document is DocumentStats ? ((MDIParent)MdiParent).SaveStats(Document, false) : ((MDIParent)MdiParent).Save(Document, false)))
                            e.Cancel = true;
                        break;
                    case DialogResult.No:
                        // Marks the document as saved and leaves e.Cancel unset, so the window
                        // closes without saving.
                        Document.IsSaved = true;
                        break;
                    case DialogResult.Cancel:
                        e.Cancel = true;
                        break;
                }
            }
        }
        public void Child_FormClosed(object sender, FormClosedEventArgs e)
        {
            _document.RemoveChild(this);
        }
        public MDIDocument Document
        {
            get { return _document; }
            set
            {
                // For the same instance nothing happens; otherwise the old and new documents are
                // passed to MigrateChildList.
                if (!ReferenceEquals(_document, value))
                {
                    MDIDocument.MigrateChildList(_document, value);
                }
            }
        }
    }
}
