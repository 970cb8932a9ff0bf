/*
 * Classifies a message as a notification, an exception or a question.
 */
using System;

using System.Windows.Forms;
using System.Resources;

namespace Shared.Miscellenous
{
	/// <summary>
	/// MessageType enum
	/// </summary>
	public enum MessageType
	{
		Notification,
		Exception,
		Question
	}
}
