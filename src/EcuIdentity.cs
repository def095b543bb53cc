/*
 * Holds ECU identification fields that System.Text.Json maps to and from snake_case JSON keys such
 * as serial_number. The result field starts as a looked-up default string, and IsSuccess compares
 * it against another looked-up string. The status code is a private field reached only through its
 * get and set methods, so the serializer does not map it.
 */
using System.Text.Json.Serialization;

public sealed class EcuIdentity
{
	private string message;

	private string serialNumber;

	private string hwid;

	private string ecuModel;

	private string ecuRevision;

	private string orderNumber;

	private int statusCode;

	private string result = StringLookup.GetString(-766296053);

	[JsonPropertyName("result")]
	public string Result
	{
		get
		{
			return result;
		}
		set
		{
			result = value;
		}
	}

	[JsonPropertyName("message")]
	public string Message
	{
		get
		{
			return message;
		}
		set
		{
			message = value;
		}
	}

	[JsonPropertyName("serial_number")]
	public string SerialNumber
	{
		get
		{
			return serialNumber;
		}
		set
		{
			serialNumber = value;
		}
	}

	[JsonPropertyName("hwid")]
	public string Hwid
	{
		get
		{
			return hwid;
		}
		set
		{
			hwid = value;
		}
	}

	[JsonPropertyName("ecu_model")]
	public string EcuModel
	{
		get
		{
			return ecuModel;
		}
		set
		{
			ecuModel = value;
		}
	}

	[JsonPropertyName("ecu_revision")]
	public string EcuRevision
	{
		get
		{
			return ecuRevision;
		}
		set
		{
			ecuRevision = value;
		}
	}

	[JsonPropertyName("order_number")]
	public string OrderNumber
	{
		get
		{
			return orderNumber;
		}
		set
		{
			orderNumber = value;
		}
	}

	public int GetStatusCode()
	{
		return statusCode;
	}

	public void SetStatusCode(int code)
	{
		statusCode = code;
	}

	public bool IsSuccess()
	{
		// Plain ordinal string equality, so any difference in case or whitespace counts as
		// failure.
		return Result == StringLookup.GetString(-765985238);
	}
}
