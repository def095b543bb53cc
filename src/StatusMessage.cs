/*
 * Holds one status entry: its text, a MessageType, a timestamp and an integer exposed as a code.
 * The two-argument constructor stamps the local DateTime.Now, and the three-argument one takes the
 * given time. Neither constructor sets the code, so it stays 0 until SetCode is called.
 */
using FenleLin.Controls;
using System;

public sealed class StatusMessage
{
	private DateTime DateTime;

	private string Message;

	private MessageType Type;

	private int Times;

	public StatusMessage(string message, MessageType type)
	{
		SetTimestamp(DateTime.Now);
		SetText(message);
		SetMessageType(type);
	}

	public StatusMessage(string message, MessageType type, DateTime datetime)
	{
		SetTimestamp(datetime);
		SetText(message);
		SetMessageType(type);
	}

	public DateTime GetTimestamp()
	{
		return DateTime;
	}

	public void SetTimestamp(DateTime datetime)
	{
		DateTime = datetime;
	}

	public string GetText()
	{
		return Message;
	}

	public void SetText(string message)
	{
		Message = message;
	}

	public MessageType GetMessageType()
	{
		return Type;
	}

	public void SetMessageType(MessageType type)
	{
		Type = type;
	}

	public int GetCode()
	{
		return Times;
	}

	public void SetCode(int times)
	{
		Times = times;
	}
}
