/*
 * Keeps two string lists and a DisplayStyle in fields and mirrors them into an optional object of
 * type k, held in the dialog field. While no object is attached, the getters return the cached
 * fields and the setters only store values. AttachDialog pushes the cached values into the new
 * object. LoadFromDialog pulls the object's current values back into the cache. Because the
 * getters read from the attached object whenever there is one, the fields can fall behind it until
 * LoadFromDialog runs.
 */
namespace VelneNo.Editor {
    using Dialogs;
    using Syntax;

    internal class DialogBinding {
        /// <summary>
        /// Null until the constructor or AttachDialog sets it; every member checks it before
        /// touching the object, so a detached binding works purely on its cached fields.
        /// </summary>
        private k dialog;
        private DisplayStyle style = EditorConstants.n;
        private string[] primaryList = new string[0];
        private string[] secondaryList = new string[0];

        public DialogBinding() {
        }

        public DialogBinding(k dialog)
            : this() {
            this.dialog = dialog;
        }

        /// <summary>
        /// With no object attached this does nothing, because the getters would only return the
        /// fields they are assigned to.
        /// </summary>
        public virtual void LoadFromDialog() {
            if (this.dialog != null) {
                this.primaryList = this.GetPrimaryList();
                this.secondaryList = this.GetSecondaryList();
                this.style = this.GetStyle();
            }
        }

        /// <summary>
        /// Pushes the cache in the order primary list, secondary list, style. Passing null only
        /// stores null, because each setter skips the object when the field is null.
        /// </summary>
        public virtual void AttachDialog(k dialog) {
            this.dialog = dialog;
            this.SetPrimaryList(this.primaryList);
            this.SetSecondaryList(this.secondaryList);
            this.SetStyle(this.style);
        }

        public string[] GetPrimaryList() {
            if (this.dialog != null) {
                // Builds a fresh array from the object's c() collection and casts each element to
                // string, so a non-string element throws InvalidCastException.
                string[] items = new string[this.dialog.c().Count];
                for (int i = 0; i < this.dialog.c().Count; i++) {
                    items[i] = (string) this.dialog.c()[i];
                }
                return items;
            }
            return this.primaryList;
        }

        /// <summary>
        /// Stores the caller's array reference, not a copy. The attached collection is cleared and
        /// then refilled in array order.
        /// </summary>
        public void SetPrimaryList(string[] keywords) {
            this.primaryList = keywords;
            if (this.dialog != null) {
                this.dialog.c().Clear();
                foreach (string item in keywords) {
                    this.dialog.c().Add(item);
                }
            }
        }

        public string[] GetSecondaryList() {
            if (this.dialog != null) {
                string[] items = new string[this.dialog.d().Count];
                for (int i = 0; i < this.dialog.d().Count; i++) {
                    items[i] = (string) this.dialog.d()[i];
                }
                return items;
            }
            return this.secondaryList;
        }

        /// <summary>
        /// Same pattern as SetPrimaryList, using the object's d() collection.
        /// </summary>
        public void SetSecondaryList(string[] functions) {
            this.secondaryList = functions;
            if (this.dialog != null) {
                this.dialog.d().Clear();
                foreach (string item in functions) {
                    this.dialog.d().Add(item);
                }
            }
        }

        public DisplayStyle GetStyle() {
            if (this.dialog == null) {
                return this.style;
            }
            return this.dialog.a();
        }

        /// <summary>
        /// The style is cached first, so it survives a later AttachDialog even if no object is
        /// attached now.
        /// </summary>
        public void SetStyle(DisplayStyle style) {
            this.style = style;
            if (this.dialog != null) {
                this.dialog.a(style);
            }
        }
    }
}
