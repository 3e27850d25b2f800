/*
 * Code-behind for a compare panel with two drop areas, source and target, that accept
 * IDbExplorerNode payloads and hand them to the view model. Each area is highlighted on DragEnter
 * when the payload is a database node and its side is not busy. It goes back to passive on
 * DragLeave or Drop, and a Drop passes the node to SourceNode or TargetNode. The constructor
 * builds the shared active and passive brushes and images. A layout handler keeps btnCompare level
 * with horizontalSourceLine. ViewModel must be assigned before any drag or click, since every
 * handler reads it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Devart.SytaTor.Integration.Interfaces;
using Devart.SytaTor.StartPage;
using EnvDTE;
using EnvDTE80;
using Button = System.Windows.Controls.Button;
using Point = System.Windows.Point;

namespace Devart.SytaTor.Integration
{
    enum DatabaseState {
	     Online,
	     Restoring,
	     Recovering,
	     RecoveryPending,
	     Suspect,
	     Emergency,
	     Offline,
	     Copying,
		 OfflineSecondary 
	}

	/// <summary>
	/// Interaction logic for AddInCompareControlView.xaml
	/// </summary>
	public partial class AddInCompareControlView
    {
        private IAddInCompareControlViewModel viewModel;

        /// <summary>
        /// Passive and active pairs for text, image and background; UpdateDragAndDropControls
        /// switches a whole border between them.
        /// </summary>
        private SolidColorBrush dragTextPassiveBrush;

        private SolidColorBrush dragTextActiveBrush;

        private System.Windows.Media.Imaging.BitmapImage dragImagePassive;

        private System.Windows.Media.Imaging.BitmapImage dragImageActive;

        private Brush dragRectActiveBrush;

        private Brush dragRectPassiveBrush;

		internal IAddInCompareControlViewModel ViewModel
        {
            get { return this.viewModel; }
            set
            {
                this.viewModel = value;
                DataContext = this.viewModel;
                // borderTarget is given the same view model explicitly, so its bindings resolve
                // against it as well.
                this.borderTarget.DataContext = this.viewModel;
            }
        }

        public AddInCompareControlView()
		{
			InitializeComponent();

			// Both drop borders start with an invisible outline, which is shown only while a valid
			// drag is over them.
			this.borderSource.BorderBrush.Opacity = 0;
            this.borderTarget.BorderBrush.Opacity = 0;
	        Color dragTextPassiveColor = new Color()
	        {
		        A = 255,
		        R = 127,
		        G = 144,
		        B = 189
	        };
	        this.dragTextPassiveBrush = new SolidColorBrush(dragTextPassiveColor);
	        Color dragTextActiveColor = new Color()
	        {
		        A = 255,
		        R = 49,
		        G = 87,
		        B = 189
	        };
	        this.dragTextActiveBrush = new SolidColorBrush(dragTextActiveColor);

	        this.dragImagePassive = new System.Windows.Media.Imaging.BitmapImage(new Uri("../Image/Icon_Drag_LightGray.png", UriKind.Relative));
	        this.dragImageActive = new System.Windows.Media.Imaging.BitmapImage(new Uri("../Image/Icon_Drag_Gray.png", UriKind.Relative));
	        // The passive background is read from borderSource as built from XAML and is reused
	        // for both borders, so after a drag the target border also takes the source border's
	        // background.
	        this.dragRectPassiveBrush = this.borderSource.Background;
	        // Same blue as the active text but with alpha 20 of 255, so the hovered area gets only
	        // a faint tint.
	        this.dragRectActiveBrush = new SolidColorBrush(new Color()
	        {
		        A = 20,
		        R = 49,
		        G = 87,
		        B = 189
	        });

			// LayoutUpdated fires after each layout pass, so the compare button is repositioned
			// whenever sizes change.
			this.LayoutUpdated += new EventHandler(AddInCompareControlView_LayoutUpdated);
		}

		void UpdateDragAndDropControls(Border border, TextBlock tbDragText, System.Windows.Controls.Image imageDrag, bool active)
	    {
		    if (active)
		    {
			    border.BorderBrush.Opacity = 100;
			    border.Background = this.dragRectActiveBrush;
				tbDragText.Foreground = this.dragTextActiveBrush;
				imageDrag.Source = this.dragImageActive;
		    }
		    else
		    {
			    border.BorderBrush.Opacity = 0;
				border.Background = this.dragRectPassiveBrush;
				tbDragText.Foreground = this.dragTextPassiveBrush;
				imageDrag.Source = this.dragImagePassive;
			}
	    }

		private void borderSource_DragEnter(object sender, DragEventArgs e)
		{
			// KeyStates is None when no mouse button or modifier is down, so only a drag with a
			// button held is highlighted.
			if (e.KeyStates != DragDropKeyStates.None)
			{
				IDbExplorerNode node = e.Data.GetData(typeof(IDbExplorerNode)) as IDbExplorerNode;
				// Only database nodes are accepted, and only while the source side is not busy;
				// other payloads leave the border passive and the event unhandled.
				if (node != null)
                    if (node.IsDatabaseNode && !viewModel.IsSourceBusy)
                    {
                        UpdateDragAndDropControls(borderSource, tbSourceDragText, imSourceDrag, true);
                        e.Handled = true;
                    }
			}
		}

		private void borderSource_DragLeave(object sender, DragEventArgs e)
		{
            // DragLeave bubbles up from the text and image inside the border, so reacting only
            // when the border itself is left keeps the highlight on while the pointer crosses its
            // children.
            if (e.OriginalSource == borderSource)
			{
				UpdateDragAndDropControls(borderSource, tbSourceDragText, imSourceDrag, false);
				e.Handled = true;
			}
		}


		private void borderSource_Drop(object sender, DragEventArgs e)
		{
			// Drop repeats the DragEnter checks before the payload goes to the view model.
			IDbExplorerNode node = e.Data.GetData(typeof(IDbExplorerNode)) as IDbExplorerNode;
			if (node != null && node.IsDatabaseNode && !viewModel.IsSourceBusy)
				viewModel.SourceNode = node;
            // The highlight is cleared even when the node is rejected.
            UpdateDragAndDropControls(borderSource, tbSourceDragText, imSourceDrag, false);
			e.Handled = true;
		}


        /// <summary>
        /// Mirrors the source handlers, but checks IsTargetBusy and writes TargetNode.
        /// </summary>
        private void borderTarget_DragEnter(object sender, DragEventArgs e)
        {
            if (e.KeyStates != DragDropKeyStates.None)
            {
                IDbExplorerNode node = e.Data.GetData(typeof(IDbExplorerNode)) as IDbExplorerNode;
                if (node != null)
                    if (node.IsDatabaseNode  && !viewModel.IsTargetBusy)
                    {
                        UpdateDragAndDropControls(borderTarget, tbTargetDragText, imTargetDrag, true);
                        e.Handled = true;
                    }
            }
        }

        private void borderTarget_DragLeave(object sender, DragEventArgs e)
        {
            if (e.OriginalSource == borderTarget)
            {
                UpdateDragAndDropControls(borderTarget, tbTargetDragText, imTargetDrag, false);
                e.Handled = true;
            }

        }

        private void borderTarget_Drop(object sender, DragEventArgs e)
        {
            IDbExplorerNode node = e.Data.GetData(typeof(IDbExplorerNode)) as IDbExplorerNode;
            if (node != null && node.IsDatabaseNode && !viewModel.IsTargetBusy)
                viewModel.TargetNode = node;
            UpdateDragAndDropControls(borderTarget, tbTargetDragText, imTargetDrag, false);
            e.Handled = true;
        
        }

		private void AddInCompareControlView_LayoutUpdated(object sender, EventArgs e)
		{
			// Maps the line's origin into borderSource coordinates; the button's top margin is
			// that Y minus half its height plus 8, e.g. a line at Y 60 and a button height of 30
			// give 60 - 15 + 8 = 53.
			Point cmpPoint = horizontalSourceLine.TranslatePoint(new Point(0, 0), borderSource);
			btnCompare.Margin = new Thickness(0, cmpPoint.Y - btnCompare.Height / 2 + 8, 0, 0);
		}

        /// <summary>
        /// Mouse down and the Space or Return keys both run DevartCommand with no parameter, so the
        /// button also works from the keyboard.
        /// </summary>
        private void btnDevart_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            viewModel.DevartCommand.Execute(null);
        }

        private void btnDevart_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Space || e.Key == System.Windows.Input.Key.Return)
            {
                viewModel.DevartCommand.Execute(null);
            }

        }

    }
}
