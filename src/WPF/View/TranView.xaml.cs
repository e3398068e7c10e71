/*
 * Represents one transition slot on a track: a sized tile that shows a placeholder image until a
 * transition image path is assigned, and that changes its border when selected. Setting ImagePath
 * to a non-empty value marks the slot as holding a transition, and only then do mouse clicks
 * select or open it. Width and height from construction are kept as the source size, so Scale
 * always works from them while ResetSize sets absolute values. Resizing, clearing and the
 * selection styling run through the dispatcher, so callers on other threads may use them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WelteTra.Components.WPF.Interface;
using MovieMaker.Models.JsonModels;

namespace WelteTra.Components.WPF.View
{
    public partial class TranView : UserControl, ITrackItem, IScrollItem
    {
        private double _sourceWidth;
        private double _sourceHeight;
        /// <summary>
        /// Border for a slot holding a transition, parsed once in the sized constructor.
        /// </summary>
        private Brush m_hasImgBorder;
        public object TransitionEditCtr { get; set; }

        /// <summary>
        /// 转场参数
        /// </summary>
        public AddTransitionContent TransitionContent { get; set; }
        BrushConverter m_bc = new BrushConverter();
        /// <summary>
        /// Being protected, it is reached only through the sized constructor or a subclass; setting
        /// DataContext to null locally stops the control inheriting its parent's.
        /// </summary>
        protected TranView()
        {
            InitializeComponent();
            this.DataContext = null;
        }

        public bool HasTransition { get; private set; }
        public TranView(double width, double height):this()
        {
            _sourceWidth = width;
            _sourceHeight = height;
            this.Width = width;
            this.Height = height;
            // An empty value loads the placeholder image and clears HasTransition.
            ImagePath = string.Empty;
            m_hasImgBorder =(Brush) m_bc.ConvertFromString("#5a5a5d");
        }
        public void DoDropComplteted(ITrackItem  sender,int playIndex)
        {
            // DropCompleted is raised on a thread-pool thread, and the caller does not wait for
            // it, so handlers that touch UI must marshal to the dispatcher themselves.
            System.Threading.Tasks.Task.Run(() =>
            {
              
                DropCompleted?.Invoke(sender, playIndex);
            });
        }
        public System.Windows.FrameworkElement Control => this;
        public string ImagePath
        {
            get { return _imagePath; }
            set
            {
                _imagePath = value;
                //使用默认图片
                if (string.IsNullOrEmpty(value))
                {
                    this.HasTransition = false;
                    // The placeholder comes from the application's resources through a pack URI,
                    // and an empty slot gets no border.
                    Img.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/tran.png"));
                    this.centerBorder.BorderBrush = null;
                    return;
                }
                this.HasTransition = true;
                BitmapImage bi = new BitmapImage();
                bi.BeginInit();
                // A non-empty value must be an absolute path or URI; a relative one makes the Uri
                // constructor throw UriFormatException.
                bi.UriSource = new Uri(value, UriKind.Absolute);
                bi.EndInit();
                Img.Source = bi;
                this.centerBorder.BorderBrush = m_hasImgBorder;
            }
        }
        bool _isSelected;
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                // The change event fires on each assignment to a slot with a transition, even with
                // an unchanged value, and before the value is stored, so handlers read the old
                // IsSelected; SetState then stores the requested value.
                if (this.HasTransition)
                {
                    IsSelectedChanged?.Invoke(this, EventArgs.Empty);
                }
                this._isSelected = true;
                this.SetState(value);

            }
        }

        public double SourceHeight => _sourceHeight;

        public double SourceWidth => _sourceWidth;

        public event EventHandler IsSelectedChanged;
        public event Action<ITrackItem,int> DropCompleted;

        string _imagePath;
        public void ClearData()
        {
            // Clearing ImagePath first resets HasTransition, so the IsSelected assignment raises
            // no change event; the final SetState runs with TransitionContent null, so the border
            // becomes transparent.
            this.Dispatcher.Invoke(()=>
            {
                this.ImagePath = string.Empty;
                this.IsSelected = false;
                this.HasTransition = false;
                this.TransitionContent = null;
                this.TransitionEditCtr = null;
                SetState(false);
            });
        }
        /// <summary>
        /// 控制大小
        /// </summary>
        public void ResetSize(double newWidth, double newHeight)
        {
            // The source size is untouched, so a later Scale still works from the size given at
            // construction.
            this.Dispatcher.Invoke(() => {
                this.Width = newWidth;
                this.Height = newHeight;
            });
        }

        public void Scale(double scalingRatio)
        {
            // Example: a 100 by 40 slot scaled by 1.5 becomes 150 by 60, whatever ResetSize set
            // before.
            this.Dispatcher.Invoke(() => {
                this.Width = this.SourceWidth * scalingRatio;
                this.Height = this.SourceHeight * scalingRatio;
            });


        }
        public void SetStyle(bool value)
        {
            SetState(value);
        }
        /// <summary>
        /// The colour depends on TransitionContent, not HasTransition: with content, selecting
        /// applies the highlight brush and deselecting restores the stored border; without content
        /// the border is transparent for either value.
        /// </summary>
        void SetState(bool value)
        {
            this.Dispatcher.Invoke(() => {
                this._isSelected = value;
                if (this.TransitionContent != null)
                {
                    if (value)
                    {
                        this.centerBorder.BorderBrush = m_bc.ConvertFromString("#4b9ae9") as Brush;
                    }
                    else
                    {
                        this.centerBorder.BorderBrush = m_hasImgBorder;
                    }
                }
                else
                {
                    centerBorder.BorderBrush = new SolidColorBrush(Color.FromArgb(0x00, 0xff, 0xff, 0xff));
                    
                }

            });
        }
        /// <summary>
        /// Clicks on an empty slot are swallowed. A double click selects without raising
        /// IsSelectedChanged and raises DoubleClickHandler; Shift-clicks are swallowed, Ctrl-clicks
        /// toggle the selection, and a plain click selects and is left unhandled so it keeps
        /// routing to parents.
        /// </summary>
        private void UserControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!this.HasTransition)
            {
                e.Handled = true;
                return;
            }
            if (e.ClickCount == 2)
            {
                SetState(true);
                this.DoubleClickHandler?.Invoke(this, e);
                e.Handled = true;

            }
            else
            {
                if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                {
                    e.Handled = true;
                    return;
                }
                else if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    this.IsSelected = !IsSelected;
                    e.Handled = true;
                    return;
                }
                else
                {
                    this.IsSelected = true;
                }
            }

        }
        public event MouseButtonEventHandler DoubleClickHandler;
    }
}
