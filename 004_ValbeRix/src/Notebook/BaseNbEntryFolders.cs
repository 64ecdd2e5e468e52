/*
 * Keeps an entry's folder names in a list that can be replaced, and takes part in the visitor
 * pattern by handing itself to a visitor's Visit method.
 */
using System.Collections.Generic;

namespace ValbeRix.Notebook {
	internal class BaseNbEntryFolders : BaseVisitableNbEntries {
		protected List<string> _folders = new List<string>();

		public List<string> Folders {
			get { return _folders; }
			set { _folders = value; }
		}

		internal BaseNbEntryFolders(BaseVisitableNbEntries parent) : base(parent) {}

		internal override void Accept(BaseVisitorNbEntries visitor) {
			visitor.Visit(this);
		}
	}
}
