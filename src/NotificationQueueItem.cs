/*
 * Holds a string identifier together with a parameterless callback delegate.
 */
using System;

public class NotificationQueueItem {
	public string ID;
	public Action action;
}
