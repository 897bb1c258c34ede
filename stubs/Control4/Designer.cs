// Stand-in for the designer host's libraries Control4.Designer.Interfaces and
// Control4.Designer.Controls: the interfaces the agent implements and the host's plain controls.
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Control4.Designer.Interfaces
{
	public delegate void EventItemChangedEventHandler(int id, string description);

	public interface IEventControl
	{
		event EventItemChangedEventHandler EventItemChanged;
	}

	public interface IScheduledEntry
	{
		string ToXml();
	}

	public interface ISchedulerAgent
	{
		bool CreateDefaultEntry(string description);
		void AddEntryCmd(IScheduledEntry schedEvent);
		void EditEntryCmd(IScheduledEntry entry);
	}
}

namespace Control4.Designer.Controls
{
	public static class Scheme
	{
		public static Color BorderColor
		{
			get { return SystemColors.ControlDark; }
		}
	}

	public enum GradientPanelType
	{
		Normal,
		Vertical
	}

	public class DoubleBufferedPanel : Panel
	{
		public DoubleBufferedPanel()
		{
			DoubleBuffered = true;
		}
	}

	/// <summary>
	/// A header panel: a gradient (left to right for Normal, top to bottom for Vertical), its Text
	/// at the left, and optional top and bottom borders.
	/// </summary>
	public class GradientPanel : DoubleBufferedPanel
	{
		public bool HasTopBorder { get; set; }
		public bool HasBottomBorder { get; set; }
		public GradientPanelType PanelType { get; set; }

		protected override void OnPaint(PaintEventArgs e)
		{
			Rectangle bounds = ClientRectangle;
			if (bounds.Width == 0 || bounds.Height == 0)
				return;
			LinearGradientMode mode = PanelType == GradientPanelType.Vertical ? LinearGradientMode.Vertical : LinearGradientMode.Horizontal;
			using (Brush brush = new LinearGradientBrush(bounds, SystemColors.ActiveCaption, SystemColors.GradientActiveCaption, mode))
				e.Graphics.FillRectangle(brush, bounds);
			using (Font font = new Font(Font, FontStyle.Bold))
				TextRenderer.DrawText(e.Graphics, Text, font, new Rectangle(4, 0, bounds.Width, bounds.Height),
					SystemColors.ActiveCaptionText, TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
			using (Pen pen = new Pen(Scheme.BorderColor))
			{
				if (HasTopBorder)
					e.Graphics.DrawLine(pen, 0, 0, bounds.Width, 0);
				if (HasBottomBorder)
					e.Graphics.DrawLine(pen, 0, bounds.Height - 1, bounds.Width, bounds.Height - 1);
			}
			base.OnPaint(e);
		}

		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			Invalidate();
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			Invalidate();
		}
	}

	public enum SortType
	{
		STRING_IGNORE_CASE,
		DATETIME
	}

	/// <summary>
	/// Orders ListView items by one sub-item's text. DATETIME orders whole numbers by value and
	/// dates as dates; other text falls back to a case-insensitive comparison.
	/// </summary>
	public class ListViewItemComparer : IComparer
	{
		private readonly int m_column;
		private readonly SortOrder m_order;
		private readonly SortType m_type;

		public ListViewItemComparer(int column, SortOrder order, SortType type)
		{
			m_column = column;
			m_order = order;
			m_type = type;
		}

		public int Compare(object x, object y)
		{
			string a = ((ListViewItem)x).SubItems[m_column].Text;
			string b = ((ListViewItem)y).SubItems[m_column].Text;
			int result = string.Compare(a, b, StringComparison.CurrentCultureIgnoreCase);
			long numberA, numberB;
			DateTime dateA, dateB;
			if (m_type == SortType.DATETIME && long.TryParse(a, out numberA) && long.TryParse(b, out numberB))
				result = numberA.CompareTo(numberB);
			else if (m_type == SortType.DATETIME && DateTime.TryParse(a, out dateA) && DateTime.TryParse(b, out dateB))
				result = dateA.CompareTo(dateB);
			return m_order == SortOrder.Descending ? -result : result;
		}
	}
}
