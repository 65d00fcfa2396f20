using System;
using System.Collections;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace GalroVik.TeamStats.Tests
{
	/// <summary>
	/// Runs a test's forms on a thread of their own and reaches the controls the forms keep in
	/// private fields, the way a user sees and taps them.
	/// </summary>
	static class Ui
	{
		private static string sMissed;

		public static void Run(ThreadStart body)
		{
			Exception failure = null;
			sMissed = null;
			// An exception on one of the program's other threads fails the test as well.
			UnhandledExceptionEventHandler unhandled = delegate(object sender, UnhandledExceptionEventArgs e) { failure = (Exception)e.ExceptionObject; };
			AppDomain.CurrentDomain.UnhandledException += unhandled;
			Thread thread = new Thread(delegate()
			{
				try { body(); }
				catch (Exception ex) { failure = ex; }
			});
			thread.SetApartmentState(ApartmentState.STA);
			thread.IsBackground = true;
			thread.Start();
			// A dialog that never closes fails the test rather than holding up the run.
			DateTime end = DateTime.Now.AddMinutes(1);
			while (failure == null && !thread.Join(100) && DateTime.Now < end)
			{
			}
			AppDomain.CurrentDomain.UnhandledException -= unhandled;
			if (failure == null && thread.IsAlive)
				throw new Exception("The forms were still open after a minute");
			if (failure != null)
				throw new Exception(failure.Message, failure);
			if (sMissed != null)
				throw new Exception(sMissed);
		}

		public static T Field<T>(object owner, string name)
		{
			return (T)FindField(owner.GetType(), name).GetValue(owner);
		}

		public static void SetField(object owner, string name, object value)
		{
			FindField(owner.GetType(), name).SetValue(owner, value);
		}

		public static object Call(object owner, string name, params object[] args)
		{
			Type type = owner.GetType();
			while (type.GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly) == null)
				type = type.BaseType;
			MethodInfo method = type.GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
			try { return method.Invoke(owner, args); }
			catch (TargetInvocationException ex) { throw ex.InnerException; }
		}

		/// <summary>
		/// Clicks a menu item or button the form keeps in a field.
		/// </summary>
		public static void Click(object owner, string name)
		{
			object control = Field<object>(owner, name);
			if (control is MenuItem)
				((MenuItem)control).PerformClick();
			else
				((Button)control).PerformClick();
		}

		/// <summary>
		/// Acts on the next dialog of type T that opens: a modal dialog runs its own message loop,
		/// in which this timer ticks. A dialog that does not come within 20 seconds fails the
		/// test, and any dialog then open is closed so that the test ends.
		/// </summary>
		public static void WhenShown<T>(Action<T> act) where T : Form
		{
			ArrayList open = new ArrayList(Application.OpenForms);
			DateTime end = DateTime.Now.AddSeconds(20);
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
			timer.Interval = 50;
			timer.Tick += delegate
			{
				foreach (Form form in new ArrayList(Application.OpenForms))
				{
					if (form is T && form.Visible && !open.Contains(form))
					{
						timer.Stop();
						act((T)form);
						return;
					}
				}
				if (DateTime.Now > end)
				{
					timer.Stop();
					sMissed = typeof(T).Name + " did not open";
					foreach (Form form in new ArrayList(Application.OpenForms))
						if (form.Modal)
							form.DialogResult = DialogResult.Cancel;
				}
			};
			timer.Start();
		}

		/// <summary>
		/// Lets the message loop run until done() holds or the time is up.
		/// </summary>
		public static void WaitFor(Func<bool> done)
		{
			DateTime end = DateTime.Now.AddSeconds(30);
			while (!done() && DateTime.Now < end)
			{
				Application.DoEvents();
				Thread.Sleep(20);
			}
		}

		public static object[] Items(System.Collections.IList list)
		{
			object[] items = new object[list.Count];
			list.CopyTo(items, 0);
			return items;
		}

		/// <summary>
		/// Paints the control into a bitmap the way the screen would, and returns the bitmap.
		/// </summary>
		public static System.Drawing.Bitmap Paint(Control control)
		{
			System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(control.Width, control.Height);
			using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bitmap))
				Call(control, "OnPaint", new PaintEventArgs(g, control.ClientRectangle));
			return bitmap;
		}

		private static FieldInfo FindField(Type type, string name)
		{
			FieldInfo field = null;
			for (; field == null && type != null; type = type.BaseType)
				field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
			return field;
		}
	}
}
