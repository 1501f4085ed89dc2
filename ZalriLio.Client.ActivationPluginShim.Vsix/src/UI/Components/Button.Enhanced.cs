/*
 * Paints a rounded, owner-drawn button whose colors come from an appearance set that StyleProvider
 * chooses by ButtonStyle. Mouse and key handlers only set or clear the hot and pressed flags and
 * invalidate. OnPaint then uses those flags to pick the Pressed, Hot or Normal appearance and
 * paints, in order, the parent background, the rounded fill, an optional border, the focus cue and
 * the text. Several inherited color and flat-style properties are re-declared only to hide them
 * from the designer and editor; OnPaint does not read them and uses the appearance set instead.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using ZalriLio.Client.ActivationPluginShim.Vsix.UI.Drawing;
using ZalriLio.Client.ActivationPluginShim.Vsix.UI.Styles;
using ZalriLio.Client.ActivationPluginShim.Vsix.UI.Styles.AppearanceSets;
using Appearance = ZalriLio.Client.ActivationPluginShim.Vsix.UI.Styles.Appearances.Appearance;

namespace ZalriLio.Client.ActivationPluginShim.Vsix.UI.Components
{
	/// <summary>
	/// Created for Activation Dialog
	/// </summary>
	internal sealed class HoneycombButton : Button, IStyledControl
	{
		private static readonly int CornerRadius = HoneycombConstants.ButtonRadius;

		private ButtonAppearanceSet m_AppearanceSet;
		private HoneycombButtonStyle m_ButtonStyle;
		private bool m_IsHot;
		private bool m_IsPressed;

		/// <summary>
		/// This hides the inherited ShowFocusCues inside this class. A mouse press or a
		/// Return/Space key press clears it, and nothing here sets it back to true, so after that
		/// OnPaint no longer draws a focus cue.
		/// </summary>
		private bool ShowFocusCues { get; set; } = true;

		public HoneycombButton()
		{
			InitializeComponent();
		}
		private void InitializeComponent()
		{
			SuspendLayout();
			DoubleBuffered = true;
			Font = HoneycombFonts.GetNormalFont(HoneycombFonts.ParagraphFontSize);
			UpdateAppearanceSet();
			ResumeLayout(false);
		}
		public void RefreshStyle()
		{
			UpdateAppearanceSet();
		}
		[Category("Appearance")]
		[DefaultValue(HoneycombButtonStyle.Default)]
		public HoneycombButtonStyle ButtonStyle
		{
			get { return m_ButtonStyle; }
			// Setting a style replaces the cached appearance set at once and invalidates, so the
			// next paint uses the new colors.
			set
			{
				m_ButtonStyle = value;
				UpdateAppearanceSet();
				Repaint();
			}
		}
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override Color ForeColor
		{
			get { return base.ForeColor; }
			set { base.ForeColor = value; }
		}
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override Color BackColor
		{
			get { return base.BackColor; }
			set { base.BackColor = value; }
		}
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public new FlatButtonAppearance FlatAppearance
		{
			get { return base.FlatAppearance; }
		}
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public new FlatStyle FlatStyle
		{
			get { return base.FlatStyle; }
			set { base.FlatStyle = value; }
		}
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public new Image BackgroundImage
		{
			get { return base.BackgroundImage; }
			set { base.BackgroundImage = value; }
		}
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public new ImageLayout BackgroundImageLayout
		{
			get { return base.BackgroundImageLayout; }
			set { base.BackgroundImageLayout = value; }
		}
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DefaultValue(false)]
		public new bool UseVisualStyleBackColor
		{
			get { return base.UseVisualStyleBackColor; }
			set { base.UseVisualStyleBackColor = value; }
		}
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public new bool UseCompatibleTextRendering
		{
			get { return base.UseCompatibleTextRendering; }
			set { base.UseCompatibleTextRendering = value; }
		}
		protected override void OnMouseEnter(EventArgs args)
		{
			if (Enabled)
			{
				m_IsHot = true;
				Repaint();
			}
			base.OnMouseEnter(args);
		}
		protected override void OnMouseLeave(EventArgs args)
		{
			// The hot flag is cleared even when the button is disabled, so a button disabled while
			// the pointer was over it does not keep its Hot look.
			if (m_IsHot)
			{
				m_IsHot = false;
				Repaint();
			}
			base.OnMouseLeave(args);
		}
		protected override void OnMouseDown(MouseEventArgs args)
		{
			if (Enabled)
			{
				ShowFocusCues = false;

				m_IsPressed = true;
				Repaint();
			}
			base.OnMouseDown(args);
		}
		protected override void OnMouseUp(MouseEventArgs args)
		{
			// This only undoes a press this class recorded; a release with no recorded press
			// leaves the flags unchanged.
			if (m_IsPressed)
			{
				m_IsPressed = false;
				Repaint();
			}
			base.OnMouseUp(args);
		}
		protected override void OnKeyDown(KeyEventArgs args)
		{
			if (Enabled)
			{
				// Only Return and Space mark the button as pressed; other keys pass straight to
				// the base handler.
				if ((args.KeyCode == Keys.Return)
					|| (args.KeyCode == Keys.Space))
				{
					ShowFocusCues = false;

					m_IsPressed = true;
					Repaint();
				}
			}
			base.OnKeyDown(args);
		}
		protected override void OnKeyUp(KeyEventArgs args)
		{
			if (m_IsPressed)
			{
				m_IsPressed = false;
				Repaint();
			}
			base.OnKeyUp(args);
		}
		protected override void OnPaint(PaintEventArgs args)
		{
			var graphics = args.Graphics;

			graphics.CompositingMode = CompositingMode.SourceOver;
			graphics.CompositingQuality = CompositingQuality.HighQuality;
			graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
			graphics.SmoothingMode = SmoothingMode.HighQuality;
			graphics.SmoothingMode = SmoothingMode.AntiAlias;
			graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;

			var bounds = new Rectangle(0, 0, Width, Height);
			var parentBounds = bounds.InflateUniformNew(1);

			// The control's Region is rebuilt on every paint from the derived parent rectangle,
			// using a radius one larger than the button's, and it clips anything drawn outside
			// that shape.
			Region = graphics.CreateRectangularRegion(parentBounds, CornerRadius + 1);

			// This is filled first with square corners, so the pixels that the rounded fill below
			// leaves uncovered show the parent's background instead of the button's color.
			using (var parentBackground = new SolidBrush(StyleProvider.ControlBackgroundColorOrFallback(Parent)))
			{
				graphics.FillRectanglularPath(parentBackground, parentBounds, radius: 0);
			}

			var appearance = GetAppearance();

			using (var background = new SolidBrush(appearance.BackColor))
			{
				graphics.FillRectanglularPath(background, bounds, CornerRadius);
			}

			if (appearance.BorderWidth > 0)
			{
				using (var border = new Pen(appearance.BorderColor))
				{
					graphics.DrawRectangularPath(border, bounds, CornerRadius);
				}
			}

			// A focus cue is painted only when the button is enabled, focused and ShowFocusCues
			// has not yet been cleared.
			if (Enabled && Focused && ShowFocusCues)
			{
				appearance.PaintFocus(args, bounds, CornerRadius);
			}

			RenderText(graphics, appearance.ForeColor, bounds);
		}
		private void RenderText(Graphics graphics, Color foreColor, Rectangle bounds)
		{
			if (string.IsNullOrEmpty(Text))
				return;

			// Example: with bounds 100x30 and Padding 2 on every side, Inflate gives X=2, Y=2,
			// width 96, height 26, and Offset then moves it to X=4, Y=3.
			bounds.Inflate(-Padding.Right, -Padding.Bottom);
			bounds.Offset(Padding.Left, Padding.Top + -1);

			var textStyle = TextFormatProvider.GetTextFormatFlags(TextAlign);

			// When keyboard cues are off, every ampersand is removed, so "&Save" is drawn as
			// "Save".
			string textToShow = ShowKeyboardCues ? Text : Text.Replace("&", "");

			TextRenderer.DrawText(graphics, textToShow, Font, bounds, foreColor, textStyle);
		}
		private void Repaint()
		{
			Invalidate();
		}
		private void UpdateAppearanceSet()
		{
			m_AppearanceSet = StyleProvider.GetButtonAppearanceSet(ButtonStyle);
		}
		private Appearance GetAppearance()
		{
			// Pressed takes priority over Hot: with the pointer over the button and the mouse held
			// down, both flags are true and Pressed is returned.
			if (m_IsPressed)
				return m_AppearanceSet.Pressed;

			if (m_IsHot)
				return m_AppearanceSet.Hot;

			return m_AppearanceSet.Normal;
		}
	}
}
