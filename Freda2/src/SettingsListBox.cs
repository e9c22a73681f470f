using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Freda2
{
	/// <summary>
	/// Owner-drawn list of settings, each row its friendly name over its value. A value that differs
	/// from the one at the same index of InitialSettingValues is marked as changed. A tap on a row
	/// (down and up on the same row, with no drag) selects it and raises ItemClicked, as does Enter.
	/// </summary>
	public class SettingsListBox : System.Windows.Forms.UserControl
	{
		private System.ComponentModel.IContainer components;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
		}

		int VSCROLL_WIDTH = 30;

		VScrollBar vs;

		private Font nameFont;
		private Font valueFont;
		private Font changedValueFont;

		int itemHeight;
		int selectedIndex;

		int mouseDownY;
		int lastMouseMoveY;
		bool dragged;

		public List<Setting> SettingsToDisplay;
		public List<string> InitialSettingValues;

		public event EventHandler ItemClicked;

		public SettingsListBox()
		{
			SettingsToDisplay = new List<Setting>();
			InitialSettingValues = new List<string>();

			vs = new VScrollBar();
			vs.Parent = this;
			vs.Visible = false;
			vs.SmallChange = 8;
			vs.Minimum = 0;
			vs.ValueChanged += ScrollValueChanged;

			selectedIndex = -1;
			mouseDownY = -1;
			lastMouseMoveY = -1;

			this.BackColor = Color.White;

			nameFont = new Font("Tahoma", 10, FontStyle.Bold);
			valueFont = new Font("Tahoma", 9, FontStyle.Regular);
			changedValueFont = new Font("Tahoma", 9, FontStyle.Bold | FontStyle.Italic);

			Graphics g = this.CreateGraphics();
			itemHeight = (int)(g.MeasureString("A", nameFont).Height + g.MeasureString("A", valueFont).Height + 10);
			g.Dispose();

			InitializeComponent();
		}

		public int SelectedIndex
		{
			get { return selectedIndex; }
			set
			{
				selectedIndex = value;
				this.Invalidate();
			}
		}

		public int NumRows
		{
			get { return SettingsToDisplay.Count; }
		}

		/// <summary>
		/// True when the row's value is not the one recorded for it in InitialSettingValues.
		/// </summary>
		public bool IsChanged(int index)
		{
			if (index >= InitialSettingValues.Count)
			{
				return false;
			}
			return SettingsToDisplay[index].friendlyValueString != InitialSettingValues[index];
		}

		protected virtual void OnItemClicked(EventArgs e)
		{
			if (ItemClicked != null)
				ItemClicked(this, e);
		}

		protected void ScrollValueChanged(Object o, EventArgs e)
		{
			this.Invalidate();
		}

		/// <summary>
		/// The scroll range follows the list, which its owner fills directly, so it is worked out
		/// again before each paint.
		/// </summary>
		private void UpdateScrollBar()
		{
			int contentHeight = NumRows * itemHeight;
			if (contentHeight > ClientSize.Height)
			{
				vs.Bounds = new Rectangle(ClientSize.Width - VSCROLL_WIDTH, 0, VSCROLL_WIDTH, ClientSize.Height);
				vs.LargeChange = Math.Max(1, ClientSize.Height);
				vs.Maximum = contentHeight;
				if (vs.Value > contentHeight - ClientSize.Height)
					vs.Value = Math.Max(0, contentHeight - ClientSize.Height);
				vs.Visible = true;
			}
			else
			{
				vs.Value = 0;
				vs.Visible = false;
			}
		}

		public void EnsureVisible(int index)
		{
			UpdateScrollBar();
			if (!vs.Visible || index < 0)
				return;
			if (index * itemHeight < vs.Value)
				vs.Value = index * itemHeight;
			else if ((index + 1) * itemHeight > vs.Value + ClientSize.Height)
				vs.Value = Math.Min(vs.Maximum - vs.LargeChange + 1, (index + 1) * itemHeight - ClientSize.Height);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			mouseDownY = e.Y;
			lastMouseMoveY = e.Y;
			dragged = false;
			this.Focus();
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (lastMouseMoveY == -1)
				return;
			int ydiff = lastMouseMoveY - e.Y;
			// A small wobble of the stylus is still a tap.
			if (Math.Abs(e.Y - mouseDownY) > itemHeight / 4)
				dragged = true;
			if (vs.Visible && dragged)
			{
				int newValue = Math.Max(vs.Minimum, Math.Min(vs.Maximum - vs.LargeChange + 1, vs.Value + ydiff));
				vs.Value = newValue;
			}
			lastMouseMoveY = e.Y;
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			int mouseDownItem = (vs.Value + mouseDownY) / itemHeight;
			int mouseUpItem = (vs.Value + e.Y) / itemHeight;
			bool wasDragged = dragged;
			mouseDownY = -1;
			lastMouseMoveY = -1;
			dragged = false;

			if (!wasDragged && mouseDownItem == mouseUpItem && mouseUpItem >= 0 && mouseUpItem < NumRows)
			{
				SelectedIndex = mouseUpItem;
				this.Refresh();
				OnItemClicked(EventArgs.Empty);
			}
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			switch (e.KeyCode)
			{
				case Keys.Down:
					if (SelectedIndex < NumRows - 1)
					{
						SelectedIndex++;
						EnsureVisible(SelectedIndex);
					}
					break;
				case Keys.Up:
					if (SelectedIndex > 0)
					{
						SelectedIndex--;
						EnsureVisible(SelectedIndex);
					}
					break;
				case Keys.Enter:
					if (SelectedIndex >= 0 && SelectedIndex < NumRows)
						OnItemClicked(EventArgs.Empty);
					break;
			}
			base.OnKeyDown(e);
		}

		protected override bool IsInputKey(Keys keyData)
		{
			if (keyData == Keys.Up || keyData == Keys.Down || keyData == Keys.Enter)
				return true;
			return base.IsInputKey(keyData);
		}

		protected override void OnResize(EventArgs e)
		{
			// As in the other lists, the scroll bar is a fifteenth of the screen width, so it stays
			// stylus-sized.
			VSCROLL_WIDTH = Screen.PrimaryScreen.Bounds.Width / 15;
			base.OnResize(e);
			this.Invalidate();
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			// OnPaint covers the whole control from its off-screen bitmap.
		}

		protected override void OnPaint(PaintEventArgs pe)
		{
			UpdateScrollBar();
			int width = ClientSize.Width - (vs.Visible ? VSCROLL_WIDTH : 0);
			if (width <= 0 || ClientSize.Height <= 0)
				return;

			using (Bitmap offScreen = new Bitmap(width, ClientSize.Height))
			{
				using (Graphics g = Graphics.FromImage(offScreen))
				{
					g.FillRectangle(new SolidBrush(this.BackColor), 0, 0, width, ClientSize.Height);

					int firstIndex = Math.Max(vs.Value / itemHeight, 0);
					int lastIndex = Math.Min(NumRows - 1, (vs.Value + ClientSize.Height) / itemHeight);
					for (int i = firstIndex; i <= lastIndex; i++)
					{
						int top = i * itemHeight - vs.Value;
						Rectangle row = new Rectangle(0, top, width, itemHeight);
						Color textColour = Color.Black;
						if (i == selectedIndex)
						{
							g.FillRectangle(new SolidBrush(SystemColors.Highlight), row);
							textColour = SystemColors.HighlightText;
						}

						Setting setting = SettingsToDisplay[i];
						bool changed = IsChanged(i);
						string name = setting.friendlyName;
						// A changed setting is marked with a star before its name and its value in
						// bold italics.
						if (changed)
							name = "* " + name;
						using (Brush b = new SolidBrush(textColour))
						{
							SizeF nameSize = g.MeasureString(name, nameFont);
							g.DrawString(name, nameFont, b, 4, top + 4);
							using (Brush vb = new SolidBrush(changed && i != selectedIndex ? Color.DarkBlue : textColour))
							{
								g.DrawString(setting.friendlyValueString, changed ? changedValueFont : valueFont, vb, 16, top + 4 + nameSize.Height);
							}
						}
						g.DrawLine(new Pen(Color.LightGray), 0, top + itemHeight - 1, width, top + itemHeight - 1);
					}
				}
				pe.Graphics.DrawImage(offScreen, 0, 0);
			}
		}
	}
}
