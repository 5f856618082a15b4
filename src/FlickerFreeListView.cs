/*
 * ListView that double-buffers its painting and filters notify messages, logging and showing any
 * error raised while handling them.
 */
using System;
using System.Windows.Forms;

internal sealed class FlickerFreeListView : ListView
{
	public FlickerFreeListView()
	{
		SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
		SetStyle(ControlStyles.EnableNotifyMessage, true);
	}

	protected override void OnNotifyMessage(Message m)
	{
		try
		{
			// Message 20 is dropped; every other message reaches the base handler.
			if (m.Msg != 20)
			{
				base.OnNotifyMessage(m);
			}
		}
		catch (Exception ex)
		{
			Diagnostics.Log.Warn(ex.Message);
			Diagnostics.Log.Error(ex);
			MessageBox.Show(ex.Message);
		}
	}
}
