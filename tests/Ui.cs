using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using Designer;
using jalletia;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>
	/// Drives the panes and dialogs as a user would: private controls by name, and each modal
	/// dialog handled by the next step once it is the newest open form.
	/// </summary>
	static class Ui
	{
		public static T Field<T>(object owner, string name)
		{
			return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
		}

		public static void Raise(object control, string method, EventArgs e)
		{
			control.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { e });
		}

		public static void Click(object owner, string toolBar, string button)
		{
			Raise(Field<ToolBar>(owner, toolBar), "OnButtonClick", new ToolBarButtonClickEventArgs(Field<ToolBarButton>(owner, button)));
		}

		/// <summary>
		/// Runs action; each step runs on the next dialog it opens. The test fails unless every
		/// step ran, and a dialog that no step handles is cancelled after five seconds and fails it.
		/// </summary>
		public static void WithDialogs(Action action, params Action<Form>[] steps)
		{
			Queue<Action<Form>> queue = new Queue<Action<Form>>(steps);
			List<Form> before = new List<Form>(System.Linq.Enumerable.Cast<Form>(Application.OpenForms));
			Form handled = null;
			int ticks = 0;
			bool unhandled = false;
			Timer timer = new Timer();
			timer.Interval = 50;
			timer.Tick += delegate
			{
				Form top = Application.OpenForms.Count > 0 ? Application.OpenForms[Application.OpenForms.Count - 1] : null;
				if (top == null || before.Contains(top) || !top.Visible)
					return;
				if (top != handled && queue.Count > 0)
				{
					handled = top;
					ticks = 0;
					Action<Form> step = queue.Dequeue();
					top.BeginInvoke((MethodInvoker)delegate { step(top); });
				}
				else if (++ticks > 100)
				{
					top.DialogResult = DialogResult.Cancel;
					unhandled = true;
				}
			};
			timer.Start();
			try
			{
				action();
			}
			finally
			{
				timer.Dispose();
			}
			Assert.Empty(queue);
			Assert.False(unhandled);
		}

		public static Action<Form> Type(string name, string button)
		{
			return delegate(Form form)
			{
				Assert.IsType<EditEntryForm>(form);
				Field<TextBox>(form, "m_nameTextBox").Text = name;
				Field<Button>(form, button).PerformClick();
			};
		}

		public static Action<Form> Answer(DialogResult result)
		{
			return delegate(Form form)
			{
				Assert.IsNotType<EditEntryForm>(form);
				form.DialogResult = result;
			};
		}

		/// <summary>
		/// Pumps messages until the driver's background notifications have been handled.
		/// </summary>
		public static void Until(Func<bool> condition)
		{
			for (int i = 0; i < 100 && !condition(); i++)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(20);
			}
			Assert.True(condition());
		}

		public static Agent Connected()
		{
			Agent agent = new Agent();
			new SchedulerDriver(agent);
			return agent;
		}

		public static ScheduledEntry Entry(string name, OffsetType type, int minutes, DateTime start)
		{
			ScheduledEntry entry = new ScheduledEntry();
			entry.Description = name;
			entry.OffsetType = type;
			entry.OffsetMinutes = minutes;
			entry.StartDate = start;
			entry.Frequency = Frequency.Daily;
			entry.Rate = 1;
			return entry;
		}
	}
}
