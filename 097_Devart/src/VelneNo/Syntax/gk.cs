/*
 * Data objects that hang off a snippet. Import holds a DeclarationList of items and a NoteList of
 * notes, each exposed as a live list and as a typed array pair. Reference holds one path, and Link
 * holds a target and a label, all starting empty.
 */
namespace VelneNo.Syntax
{
    internal class Import : IImport
    {
        private IDeclarationList items = new DeclarationList();

        private INoteList notes = new NoteList();

        public IDeclarationList GetItems()
        {
            return items;
        }

        /// <summary>
        /// Copies the items into a new array. The cast relies on items still being the
        /// DeclarationList from the field initializer, which holds because SetItemArray refills
        /// that list instead of replacing it.
        /// </summary>
        public Declaration[] GetItemArray()
        {
            Declaration[] array = new Declaration[GetItems().Count];
            ((DeclarationList)GetItems()).CopyTo(array);
            return array;
        }

        /// <summary>
        /// Clears first, then adds the array's Declaration objects themselves in order.
        /// </summary>
        public void SetItemArray(Declaration[] array)
        {
            items.Clear();
            foreach (Declaration declaration in array)
            {
                items.Add(declaration);
            }
        }

        public INoteList GetNotes()
        {
            return notes;
        }

        /// <summary>
        /// Notes are typed as DefaultDeclaration, so CopyTo throws if the list holds a Declaration
        /// of another class.
        /// </summary>
        public DefaultDeclaration[] GetNoteArray()
        {
            DefaultDeclaration[] array = new DefaultDeclaration[GetNotes().Count];
            ((NoteList)GetNotes()).CopyTo(array);
            return array;
        }

        public void SetNoteArray(DefaultDeclaration[] array)
        {
            notes.Clear();
            foreach (DefaultDeclaration note in array)
            {
                notes.Add(note);
            }
        }
    }

    internal class Reference : IReference
    {
        private string path = string.Empty;

        public string GetPath()
        {
            return path;
        }

        public void SetPath(string value)
        {
            path = value;
        }
    }

    /// <summary>
    /// A target string and a display label; both start empty rather than null.
    /// </summary>
    internal class Link : ILink
    {
        private string target = string.Empty;

        private string label = string.Empty;

        public string GetTarget()
        {
            return target;
        }

        public void SetTarget(string name)
        {
            target = name;
        }

        public string GetLabel()
        {
            return label;
        }

        public void SetLabel(string value)
        {
            label = value;
        }
    }
}
