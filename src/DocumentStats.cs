/*
 * Gathers several saved tests into one statistics document, keyed by each test's file path. Adding
 * or removing a test updates every ChildStats window among the document's windows, then makes each
 * one recalculate, and marks the document unsaved. XmlSerializer skips the dictionary. The paths
 * to write are copied into Files by FillListForSerialization, which has to run before saving. The
 * four metric strings mark the document unsaved only when their value actually changes.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace RalneLio
{
    /// <summary>
    /// Dokument statystyki kilku zapisanych prób (plik .tstat, XmlSerializer)
    /// </summary>
    public class DocumentStats : MDIDocument
    {
        /// <summary>
        /// The key is the test's FilePath, so a test file appears at most once.
        /// </summary>
        private Dictionary<string, Document> _documentList = new Dictionary<string, Document>();
        /// <summary>
        /// Holds the serialized copy of the paths. It is refreshed from _documentList only by
        /// FillListForSerialization.
        /// </summary>
        private List<string> _files = new List<string>();
        private CalculateStats _calculateStats;

        private string _organization = "";
        private string _tester = "";
        private string _material = "";
        private string _comment = "";

        protected override void Init()
        {
            base.Init();
            // Init runs from the base constructor and again after binary deserialization, so
            // either way the document gets a new CalculateStats.
            _calculateStats = new CalculateStats();
        }

        /// <summary>
        /// Dokumenty prób według ścieżki pliku
        /// </summary>
        [XmlIgnore]
        public Dictionary<string, Document> DocumentList
        {
            get { return _documentList; }
        }

        public Document GetDocument(int i)
        {
            // Builds a new list of the dictionary's values on every call, so the index follows the
            // dictionary's enumeration order. An index outside the range throws.
            return new List<Document>(_documentList.Values)[i];
        }

        /// <summary>
        /// Dodanie próby; ścieżka już obecna na liście nie jest dodawana drugi raz
        /// </summary>
        public void AddToDocumentList(Document doc)
        {
            // A path that is already listed changes nothing: no window is updated and IsSaved
            // stays as it was.
            if (_documentList.ContainsKey(doc.FilePath)) return;
            _documentList.Add(doc.FilePath, doc);

            // Only the ChildStats windows are told about the test. The other windows of the
            // document are skipped.
            foreach (MDIChild ch in listChild)
            {
                ChildStats chS = ch as ChildStats;
                if (chS == null) continue;
                chS.AddDocument(doc);
                chS.ChangeData();
            }
            IsSaved = false;
        }

        /// <summary>
        /// Usunięcie próby z listy
        /// </summary>
        public void DeleteFromDocumentList(string path)
        {
            // Remove returns false for an unknown path, and in that case the method leaves
            // everything untouched.
            if (!_documentList.Remove(path)) return;

            foreach (MDIChild ch in listChild)
            {
                ChildStats chS = ch as ChildStats;
                if (chS == null) continue;
                chS.DeleteDocument(path);
                chS.ChangeData();
            }
            IsSaved = false;
        }

        /// <summary>
        /// Ścieżki plików prób zapisywane w pliku statystyki
        /// </summary>
        public List<string> Files
        {
            get { return _files; }
            set { _files = value; }
        }

        /// <summary>
        /// Przepisanie ścieżek z DocumentList do Files przed zapisem
        /// </summary>
        public void FillListForSerialization()
        {
            _files.Clear();
            // Files gets the paths in the dictionary's key order. Anything it held before is
            // dropped.
            _files.AddRange(_documentList.Keys);
        }

        [XmlIgnore]
        public CalculateStats CalculateParam
        {
            get { return _calculateStats; }
        }

        /// <summary>
        /// Drzewo parametrów do raportu: gałąź ze ścieżką każdej próby i jej parametrami
        /// </summary>
        public void FillParamTree(SpecialTree<Parameter> tree)
        {
            foreach (KeyValuePair<string, Document> item in _documentList)
            {
                // Each test gets a branch node that holds its path and is keyed by that path.
                SpecialTreeNode<Parameter> node = tree.AddNode(new Parameter(item.Key), item.Key);
                // The test's own parameters are added under that branch node.
                item.Value.UserTestParam.FillParamTree(tree, node);
            }
        }

        public void SetMetric(string tester, string material, string organization, string comment)
        {
            this.Tester = tester;
            this.Material = material;
            this.Organization = organization;
            this.Comment = comment;
        }

        public void GetMetric(ref string tester, ref string material, ref string organization, ref string comment)
        {
            tester = this.Tester;
            material = this.Material;
            organization = this.Organization;
            comment = this.Comment;
        }

        public string Comment
        {
            get { return this._comment; }
            set
            {
                // Assigning the current value does not mark the document unsaved.
                if (this._comment != value)
                {
                    this._comment = value;
                    this.IsSaved = false;
                }
            }
        }

        public string Material
        {
            get { return this._material; }
            set
            {
                if (this._material != value)
                {
                    this._material = value;
                    this.IsSaved = false;
                }
            }
        }

        public string Tester
        {
            get { return this._tester; }
            set
            {
                if (this._tester != value)
                {
                    this._tester = value;
                    this.IsSaved = false;
                }
            }
        }

        public string Organization
        {
            get { return this._organization; }
            set
            {
                if (this._organization != value)
                {
                    this._organization = value;
                    this.IsSaved = false;
                }
            }
        }
    }
}
