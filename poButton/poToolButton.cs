/*
 * A flat button that draws its own outline from whether the pointer is over it and whether it has
 * focus, and draws its image shifted while the mouse button is held. The mouse overrides only
 * record those two states for OnPaint to read. Through IButtonControl it can act as a form's
 * accept or cancel button, handing its DialogResult to the owning form before the usual click
 * event.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace poButton
{
	public class poToolButton : System.Windows.Forms.ButtonBase, System.Windows.Forms.IButtonControl
	{
		private DialogResult myDialogResult;
		private Color clrOrig;
		private Image theImage;
		private bool bMouseInButton = false;
		private bool bMouseDown = false;

		public poToolButton()
		{
			FlatStyle = FlatStyle.Flat;
			TextAlign = ContentAlignment.MiddleCenter;
			clrOrig = BackColor;
		}
		protected override void OnMouseEnter(EventArgs e)
		{
			bMouseInButton = true;
			base.OnMouseEnter (e);
		}
		protected override void OnMouseLeave(EventArgs e)
		{
			bMouseInButton = false;
			base.OnMouseLeave (e);
		}
		protected override void OnMouseDown(MouseEventArgs e)
		{
			bMouseDown = true;
			base.OnMouseDown (e);
		}
		protected override void OnMouseUp(MouseEventArgs e)
		{
			bMouseDown = false;
			base.OnMouseUp (e);
			// Repaints after bMouseDown is cleared so the next paint no longer draws the shifted
			// image.
			Refresh();
		}
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Graphics g = e.Graphics;

			Pen p = new Pen(Color.White);
			Rectangle rcBounds;

			if (Focused)   // Draw border 1px from edge
			{
				p.Width = 2;   // Thicker lines for focus events
				p.Color = BackColor;
				rcBounds = new Rectangle(1, 1, Width - 3, Height - 3);
				g.DrawRectangle(p, rcBounds);
			}

			// Draw border around whole bounds
			p.Width = 1;   // Thin outline
			if (bMouseInButton)
				p.Color = Color.White;
			else if (Focused)
				p.Color = Color.Gray;
			else
				p.Color = BackColor;

			rcBounds = new Rectangle(0, 0, Width - 1, Height - 1);
			e.Graphics.DrawRectangle(p, rcBounds);

			// The bottom and right edges take the contrasting colour, gray under a white outline
			// while hovered and white under gray when focused; for a 30 by 20 button they run
			// along y 19 and x 29.
			if (bMouseInButton)
				p.Color = Color.Gray;
			else if (Focused)
				p.Color = Color.White;
			else
				p.Color = BackColor;

			g.DrawLine(p, new Point(1, rcBounds.Height), new Point(rcBounds.Width, rcBounds.Height));
			g.DrawLine(p, new Point(rcBounds.Width, 0), new Point(rcBounds.Width, rcBounds.Height));
			p.Dispose();

			// For a 30-wide button with a 16-wide image, x is 7 plus 2, giving 9.
			if ((Image != null) && bMouseDown)
			{
				theImage = Image;
				// Image is redrawn 2px down and right while pressed.
				Point oPoint = new Point((Width-theImage.Width)/2+2,(Height-theImage.Height)/2+2);
				g.DrawImage(theImage, oPoint);
			}
		}
		public DialogResult DialogResult
		{
			get
			{
				return myDialogResult;
			}
			set
			{
				// Values outside the enum are ignored and the previous result stays.
				if (Enum.IsDefined(typeof(DialogResult), value))
				{
					myDialogResult = value;
				}
			}
		}
		public void NotifyDefault(bool value)
		{
			if (IsDefault != value)
			{
				IsDefault = value;
			}
		}
		/// <summary>
		/// As a Button does, a click first gives the form this button's DialogResult, so an accept
		/// or cancel button closes its dialog with that result.
		/// </summary>
		protected override void OnClick(EventArgs e)
		{
			Form form = FindForm();
			if (form != null)
			{
				form.DialogResult = DialogResult;
			}
			base.OnClick(e);
		}
		public void PerformClick()
		{
			// CanSelect is false for a hidden or disabled button, so no click is raised then.
			if (CanSelect)
			{
				OnClick(EventArgs.Empty);
			}
		}
	}
}
