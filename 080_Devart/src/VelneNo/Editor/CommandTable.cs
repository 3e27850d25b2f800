/*
 * Builds a table of editor operations held as public delegate fields. Command fields wrap methods
 * that take no argument, and ActionDelegate fields wrap methods that take an object. The
 * constructor binds each field to one of four targets: a method of the editor host, of the object
 * its ao7 call returns, of its apt result, or of a wrapper in this class that forwards to the
 * editor, its document or its selection layer. Other code finds entries by reflecting over the
 * public instance fields, as GetCommandNames and SerializableCommandBinding.ResolveTarget do.
 * Every public field therefore counts as an entry.
 */
using System.Reflection;
using System.Windows.Forms;
using VelneNo.Common;

namespace VelneNo.Editor
{
    internal class CommandTable
	{
        /// <summary>
        /// Host that every wrapper forwards to. It is private, so the public-field reflection scans
        /// never see it.
        /// </summary>
        private EditorHost2			editor;
        /// <summary>
        /// The public fields are not in numeric order: Command40 is declared before Command28 and
        /// the Action fields are interleaved. Rely on field names, not declaration position.
        /// </summary>
        public Command				Command01;
	    public Command				Command02;
	    public Command				Command03;
	    public Command				Command04;
	    public Command				Command05;
	    public Command				Command06;
	    public Command				Command07;
	    public Command				Command08;
	    public Command				Command09;
	    public Command				Command10;
	    public Command				Command11;
	    public Command				Command12;
	    public Command				Command13;
	    public Command				Command14;
	    public Command				Command15;
	    public Command				Command16;
	    public Command				Command17;
	    public Command				Command18;
	    public Command				Command19;
	    public Command				Command20;
	    public Command				Command21;
	    public Command				Command22;
        public ActionDelegate		Action01;
        public ActionDelegate		Action02;
        public ActionDelegate		Action03;
        public ActionDelegate		Action04;
        public ActionDelegate		Action05;
        public ActionDelegate		Action06;
        public ActionDelegate		Action07;
        public ActionDelegate		Action08;
        public ActionDelegate		Action09;
        public ActionDelegate		Action10;
        public ActionDelegate		Action11;
        public ActionDelegate		Action12;
        public ActionDelegate		Action13;
        public ActionDelegate		Action14;
        public Command				Command23;
        public Command				Command24;
        public Command				Command25;
        public Command				Command26;
        public Command				Command27;
        public ActionDelegate		Action15;
        public ActionDelegate		Action16;
        public Command				Command40;
        public Command				Command28;
        public Command				Command29;
        public Command				Command30;
        public Command				Command31;
        public Command				Command32;
        public Command				Command33;
        public Command				Command34;
        public Command				Command35;
        public Command				Command36;
        public Command				Command37;
        public Command				Command38;
        public Command				Command39;
        public Command				Command41;
        public Command				Command42;
        public Command				Command43;
        public Command				Command44;
        public Command				Command45;
        public Command				Command46;
        public Command				Command47;
        public Command				Command48;
        public Command				Command49;
        public Command				Command50;
        public Command				Command51;
        public Command				Command52;
        public Command				Command53;
        public Command				Command54;
        public Command				Command55;
        public Command				Command56;
        public Command				Command57;
        public Command				Command58;
        public Command				Command59;
        public Command				Command60;
        public Command				Command61;
        public Command				Command62;
        public Command				Command63;
        public Command				Command64;
        public Command				Command65;
        public Command				Command66;
        public Command				Command67;
        public Command				Command68;
        public Command				Command69;
        public Command				Command70;
        public Command				Command71;
        public Command				Command72;
        public Command				Command73;
        public Command				Command74;
        public Command				Command75;
        public Command				Command76;
        public Command				Command77;
        public Command				Command78;
        public Command				Command79;
        public Command				Command80;
        public Command				Command81;
        public Command				Command82;
        public Command				Command83;
        public Command				Command84;
        public ActionDelegate		Action17;

        public CommandTable( EditorHost2 aEditor )
		{
			this.editor                  = aEditor;
            // Fetched once, so every delegate bound to it keeps this exact instance as its Target,
            // which ResolveTarget later compares by reference.
            EditorBase factory   = aEditor.ao7();
			this.Command01  = new Command( factory.ApplyTrimLeadingSpaces );
			this.Command02  = new Command( factory.ApplyRemoveIndent );
			this.Command03  = new Command( factory.ApplyLowerCase );
			this.Command04  = new Command( factory.ApplyUpperCase );
			this.Command05  = new Command( factory.ApplyTitleCase );
			this.Command06  = new Command( factory.UnindentOrTab );
			this.Command07  = new Command( factory.CommentLine );
			this.Command08  = new Command( factory.UncommentLine );
			// From here the Command fields bind directly to methods of the editor host itself.
			this.Command09  = new Command( aEditor.MoveCaretLeft );
			this.Command10  = new Command( aEditor.MoveCaretRight );
            this.Command11  = new Command( aEditor.MoveCaretUp );
            this.Command12  = new Command( aEditor.MoveCaretDown );
            this.Command13  = new Command( aEditor.DeleteWordLeft );
            this.Command14  = new Command( aEditor.DeleteWordRight );
            this.Command15  = new Command( aEditor.IndentSelection );
            this.Command16  = new Command( aEditor.UnindentSelection );
            this.Command17  = new Command( aEditor.PageUp );
            this.Command18  = new Command( aEditor.PageDown );
            this.Command19  = new Command( aEditor.MoveToIndentStart );
            this.Command20  = new Command( aEditor.MoveToDocumentEnd );
            this.Command21  = new Command( aEditor.MoveToDocumentStart );
            this.Command22  = new Command( aEditor.MoveToLastLine );
            // The action fields bind to wrappers in this class, which unbox the object argument
            // before forwarding.
            this.Action01   = new ActionDelegate( this.ApplyStyle01 );
            this.Action02   = new ActionDelegate( this.ApplyStyle02 );
            this.Action03   = new ActionDelegate( this.ApplyStyle03 );
            this.Action04   = new ActionDelegate( this.ApplyStyle04 );
            this.Action05   = new ActionDelegate( this.ApplyStyle05 );
            this.Action06   = new ActionDelegate( this.ApplyStyle06 );
            this.Action07   = new ActionDelegate( this.ApplyStyle07 );
            this.Action08   = new ActionDelegate( this.ApplyStyle08 );
            this.Action09   = new ActionDelegate( this.ApplyStyle09 );
            this.Action10   = new ActionDelegate( this.ApplyStyle10 );
            this.Action11   = new ActionDelegate( this.ApplyStyle11 );
            this.Action12   = new ActionDelegate( this.ApplyStyle12 );
            this.Action13   = new ActionDelegate( this.ApplyStyle13 );
            this.Action14   = new ActionDelegate( this.ApplyStyle14 );
            // The remaining fields mix direct bindings on the host and factory with wrappers in
            // this class. A wrapper's Target is this table, not the host, which matters when a
            // stored path is resolved by type name.
            this.Command23  = new Command( this.ResetAll );
            this.Command24  = new Command( this.ExpandSelection );
            this.Command25  = new Command( this.ShrinkSelection );
            this.Command26  = new Command( this.MoveLeft );
            this.Command27  = new Command( this.MoveRight );
            this.Action15   = new ActionDelegate( this.ExpandSelectionTo );
            this.Action16   = new ActionDelegate( this.ShrinkSelectionTo );
            this.Command31  = new Command( this.ClearSelectionOrCancel );
            this.Command32  = new Command( factory.UnindentAndSelect );
            this.Command33  = new Command( factory.IndentAndSelect );
            this.Command34  = new Command( factory.Indent );
            this.Command35  = new Command( factory.PerformEnterKey );
            this.Command36  = new Command( this.ToggleMarker );
            this.Command37  = new Command( factory.TabOrIndent );
            this.Command38  = new Command( factory.BackTabOrOutdent );
            this.Command39  = new Command( factory.ToggleOverwriteMode );
            // Command40 and Command29 target Undo and Redo on the apt result. That is a different
            // Target from factory's Undo and Redo, which are bound to Command78 and Command79.
            this.Command40  = new Command( aEditor.apt().Undo );
            this.Command28  = new Command( factory.ExpandSelectionToSyntax );
            this.Command29  = new Command( aEditor.apt().Redo );
            this.Command30  = new Command( factory.ToggleLineBoundary );
            this.Command41  = new Command( this.MoveUp );
            this.Command42  = new Command( this.MoveDown );
            this.Command43  = new Command( this.ResetView );
            this.Command44  = new Command( this.EnableAutoScroll );
            this.Command45  = new Command( this.DisableAutoScroll );
            this.Command46  = new Command( this.EnableWordWrap );
            this.Command47  = new Command( this.DisableWordWrap );
            this.Command48  = new Command( this.ToggleOverwrite );
            this.Command49  = new Command( this.ToggleRecording );
            this.Command50  = new Command( aEditor.StartIncrementalSearch );
            this.Command51  = new Command( this.LockEditor );
            this.Command52  = new Command( factory.CutLine );
            this.Command53  = new Command( factory.CutSelection );
            this.Command54  = new Command( factory.PasteText );
            this.Command55  = new Command( aEditor.InsertBracketPair );
            this.Command56  = new Command( aEditor.InsertTag );
            this.Command57  = new Command( aEditor.ToggleFold );
            this.Command59  = new Command( aEditor.ExpandFold );
            this.Command58  = new Command( aEditor.CollapseFold );
            this.Command60  = new Command( factory.SelectToLineStart );
            this.Command61  = new Command( factory.SelectWholeLines );
            this.Command62  = new Command( factory.SwapCharacters );
            this.Command63  = new Command( factory.MoveLineDown );
            this.Command64  = new Command( factory.DuplicateLine );
            this.Command65  = new Command( this.RunPluginOne );
            this.Command66  = new Command( this.RunPluginTwo );
            this.Command67  = new Command( this.RunPluginThree );
            this.Command68  = new Command( this.RunPluginFour );
            this.Command69  = new Command( this.RunPluginFive );
            this.Command70  = new Command( aEditor.ScrollUp );
            this.Command71  = new Command( aEditor.ScrollDown );
            this.Command72  = new Command( aEditor.alp );
            this.Command73  = new Command( factory.InsertLineAbove );
            this.Command74  = new Command( aEditor.alq );
            this.Command75  = new Command( factory.InsertLineBelow );
            this.Command76  = new Command( aEditor.alr );
            this.Command77  = new Command( factory.SelectBracketPair );
            this.Command78  = new Command( factory.Undo );
            this.Command79  = new Command( factory.Redo );
            this.Command80  = new Command( factory.SelectCurrentWord );
            this.Command81  = new Command( factory.DeleteCurrentLine );
            this.Command82  = new Command( factory.DeleteSelectionOrNext );
            this.Command83  = new Command( aEditor.amy );
            this.Command84  = new Command( aEditor.amz );
            // Last assignment. By this point every public field declared above holds a delegate,
            // so no entry is left null.
            this.Action17   = new ActionDelegate( this.SetDelimiter );
        }

        /// <summary>
        /// The document and its selection layer are looked up again on each call rather than
        /// cached, so the command always acts on the current document.
        /// </summary>
        public void ExpandSelection()
		{
			this.editor.GetDocument().GetSelectionLayer().ato();
		}

		/// <summary>
		/// sender must be a boxed int. The unboxing cast throws for null or any other type, so a
		/// binding that uses this action needs an int Argument.
		/// </summary>
		public void ExpandSelectionTo(object sender)
        {
			this.editor.GetDocument().GetSelectionLayer().atn( (int)sender );
        }

        public void ShrinkSelection()
        {
			this.editor.GetDocument().GetSelectionLayer().atz();
        }

        /// <summary>
        /// MoveLeft and MoveRight call aty and atu on the current selection layer. They take no
        /// argument, unlike the To variants.
        /// </summary>
        public void MoveLeft()
        {
			this.editor.GetDocument().GetSelectionLayer().aty();
        }

        public void MoveRight()
        {
			this.editor.GetDocument().GetSelectionLayer().atu();
        }

        /// <summary>
        /// Same precondition as ExpandSelectionTo: sender must be a boxed int, or the cast throws.
        /// </summary>
        public void ShrinkSelectionTo( object sender )
        {
			this.editor.GetDocument().GetSelectionLayer().atx( (int)sender );
        }

        /// <summary>
        /// Two-way choice. While incremental search is active and has typed text, the text is
        /// cleared by passing an empty string and true. Otherwise it falls through to Unindent on
        /// the ao7 object. Example: a search for "ab" becomes "" on the first call, and the next
        /// call, now with empty text, runs Unindent.
        /// </summary>
        public void ClearSelectionOrCancel()
        {
            if( this.editor.IsIncrementalActive() && this.editor.GetIncrementalText() != string.Empty )
				this.editor.ApplyIncrementalText( string.Empty, true );
			else
				this.editor.ao7().Unindent();
        }

        /// <summary>
        /// Steps the document back through UndoLastAction. MoveDown is the matching RedoLastAction
        /// call.
        /// </summary>
        public void MoveUp()
        {
			this.editor.GetDocument().UndoLastAction();
        }

        public void MoveDown()
        {
			this.editor.GetDocument().RedoLastAction();
        }

        public void ResetView()
        {
			this.editor.ao0();
        }

        /// <summary>
        /// Searches backward with FindPrevious and shows the not-found message, built from
        /// CommonResources.ba, only when it reports no match. DisableAutoScroll does the same
        /// forward with FindNext.
        /// </summary>
        public void EnableAutoScroll()
        {
            if( !this.editor.FindPrevious() )
                this.editor.ShowSearchNotFound( CommonResources.ba );
        }

        public void DisableAutoScroll()
        {
            if( !this.editor.FindNext() )
                this.editor.ShowSearchNotFound( CommonResources.ba );
        }

        /// <summary>
        /// Runs the backward in-selection search only when aqu returns true. When aqu is false
        /// nothing happens, not even the not-found message. DisableWordWrap mirrors this with aqv
        /// and FindNextInSelection.
        /// </summary>
        public void EnableWordWrap()
        {
            if( this.editor.aqu() )
                if( !this.editor.FindPreviousInSelection() )
                    this.editor.ShowSearchNotFound( CommonResources.ba );
        }

        public void DisableWordWrap()
        {
            if( this.editor.aqv() )
                if( !this.editor.FindNextInSelection() )
                    this.editor.ShowSearchNotFound( CommonResources.ba );
        }

        public void ToggleOverwrite()
        {
			this.editor.ao1();
        }

        public void ToggleRecording()
        {
			this.editor.aoz();
        }

        /// <summary>
        /// Ends an active incremental search. Only when none is active does it call
        /// ClearSelectionMode on the ao7 object.
        /// </summary>
        public void ToggleMarker()
        {
            if( this.editor.IsIncrementalActive() )
                this.editor.EndIncrementalSearch();
            else
                this.editor.ao7().ClearSelectionMode();
        }

        /// <summary>
        /// aqa is called twice, once for the null check and once for the call, so this relies on it
        /// returning the same non-null value both times. When it returns null the command does
        /// nothing. The other four RunPlugin methods differ only in the member they invoke.
        /// </summary>
        public void RunPluginOne()
        {
            if( this.editor.aqa() != null )
				this.editor.aqa().azf();
        }

        public void RunPluginTwo()
        {
            if( this.editor.aqa() != null )
				this.editor.aqa().azg();
        }

        public void RunPluginThree()
        {
            if( this.editor.aqa() != null )
				this.editor.aqa().azh();
        }

        public void RunPluginFour()
        {
            if( this.editor.aqa() != null )
				this.editor.aqa().azi();
        }

        public void RunPluginFive()
        {
            if( this.editor.aqa() != null )
				this.editor.aqa().azj();
        }

        /// <summary>
        /// sender must be a boxed SelectionType, the form ResolveTarget builds for ArgumentKind.d
        /// text. The unboxing cast throws for null or any other type. The thirteen wrappers after
        /// this one differ only in which RunCommand method they call.
        /// </summary>
        public void ApplyStyle01( object sender )
        {
			this.editor.ao7().RunCommandGfh ((SelectionType)sender);
        }

        public void ApplyStyle02( object sender )
        {
			this.editor.ao7().RunCommandGfi ((SelectionType)sender);
        }

        public void ApplyStyle03( object sender )
        {
			this.editor.ao7().RunCommandGfj ((SelectionType)sender);
        }

        public void ApplyStyle04( object sender )
        {
			this.editor.ao7().RunCommandGfk ((SelectionType)sender);
        }

        public void ApplyStyle05( object sender )
        {
			this.editor.ao7().RunCommandGfl ((SelectionType)sender);
        }

        public void ApplyStyle06( object sender )
        {
			this.editor.ao7().RunCommandGfm ((SelectionType)sender);
        }

        public void ApplyStyle07( object sender )
        {
			this.editor.ao7().RunCommandGfn ((SelectionType)sender);
        }

        public void ApplyStyle08( object sender )
        {
			this.editor.ao7().RunCommandGfo ((SelectionType)sender);
        }

        public void ApplyStyle09( object sender )
        {
			this.editor.ao7().RunCommandGfp ((SelectionType)sender);
        }

        public void ApplyStyle10( object sender )
        {
			this.editor.ao7().RunCommandGfq ((SelectionType)sender);
        }

        public void ApplyStyle11( object sender )
        {
			this.editor.ao7().RunCommandGfr ((SelectionType)sender);
        }

        public void ApplyStyle12( object sender )
        {
			this.editor.ao7().RunCommandGfs ((SelectionType)sender);
        }

        public void ApplyStyle13( object sender )
        {
			this.editor.ao7().RunCommandGft ((SelectionType)sender);
        }

        public void ApplyStyle14( object sender )
        {
			this.editor.ao7().RunCommandGfu ((SelectionType)sender);
        }

        /// <summary>
        /// Steps run in this order: the caret goes to the last line first, then SelectAll runs on
        /// the ao7 object.
        /// </summary>
        public void ResetAll()
        {
            this.editor.MoveToLastLine();
            this.editor.ao7().SelectAll ();
        }

        /// <summary>
        /// Passes true to aq8. No wrapper in this table passes false.
        /// </summary>
        public void LockEditor()
        {
            this.editor.aq8( true );
        }

        /// <summary>
        /// sender must be a boxed char, such as the one ResolveTarget builds for ArgumentKind.c
        /// from a decimal code. It is handed on to InsertTypedChar as one typed character.
        /// </summary>
        public void SetDelimiter( object sender )
		{
            this.editor.InsertTypedChar( (char)sender );
        }	

        /// <summary>
        /// Returns one display name per public instance field, in the order reflection reports
        /// them. The array is always the same length as the field list, and the private editor
        /// field is never included.
        /// </summary>
        public string[] GetCommandNames()
        {
            var info = this.GetType().GetFields( BindingFlags.Instance | BindingFlags.Public );
            var methodList = new string[ info.Length ];
            for( int i = 0; i < info.Length; i++ )
            {
            	string name = info[i].Name;
            	// The guard keeps name[0] from indexing an empty string.
            	if( name != string.Empty )
            	{
					// Upper-cases the first character. Every field declared here already starts
					// with a capital, so for them this step leaves the name unchanged.
					char firstChar     = name[0];
					char upperCase     = firstChar.ToString().ToUpper()[0];
					name               = name.Remove( 0, 1 ).Insert( 0, upperCase.ToString() );
					// Cuts everything from the last "Event" to the end of the name. Example:
					// "ClickEventArgs" finds "Event" at index 5 and becomes "Click", while
					// "Command01" has no match and is kept as is.
					int eventPos       = name.LastIndexOf( "Event", name.Length );
					if( eventPos >= 0 )
						name           = name.Remove( eventPos, name.Length - eventPos );
            	}
                methodList[i] = name;
            }
            return methodList;
        }
	}
}
