// Stand-in for the Pocket PC's on-screen keyboard (Microsoft.WindowsCE.Forms.InputPanel), a
// device part that a desktop does not have. It only keeps the Enabled flag the forms set.
namespace Microsoft.WindowsCE.Forms
{
	public class InputPanel
	{
		private bool mEnabled;

		public bool Enabled
		{
			get { return mEnabled; }
			set { mEnabled = value; }
		}
	}
}
