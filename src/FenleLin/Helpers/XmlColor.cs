/*
 * Wraps a System.Drawing.Color so XmlSerializer can store it as two attributes, an HTML color
 * string and an alpha byte, and converts implicitly to and from Color.
 */
using System;
using System.Drawing;
using System.Xml.Serialization;

namespace FenleLin.Helpers
{
	public sealed class XmlColor
	{
		private Color color = Color.Black;

		public XmlColor()
		{
		}

		public XmlColor(Color e)
		{
			color = e;
		}

		public Color ToColor()
		{
			XmlColor xmlColor = this;
			return xmlColor.color;
		}

		public void SetColor(Color e)
		{
			color = e;
		}

		public static implicit operator Color(XmlColor e)
		{
			return e.ToColor();
		}

		public static implicit operator XmlColor(Color e)
		{
			return new XmlColor(e);
		}

		[XmlAttribute]
		public string Web
		{
			get
			{
				XmlColor xmlColor = this;
				return ColorTranslator.ToHtml(xmlColor.color);
			}
			set
			{
				try
				{
					// The current alpha is kept whenever it is below 255, so setting Alpha before
					// Web keeps the alpha through parsing.
					if (Alpha == byte.MaxValue)
					{
						color = ColorTranslator.FromHtml(value);
					}
					else
					{
						XmlColor xmlColor = this;
						xmlColor.color = Color.FromArgb(Alpha, ColorTranslator.FromHtml(value));
					}
				}
				catch (Exception)
				{
					// Any parse failure resets to opaque black, dropping the alpha.
					color = Color.Black;
				}
			}
		}

		[XmlAttribute]
		public byte Alpha
		{
			get
			{
				XmlColor xmlColor = this;
				return xmlColor.color.A;
			}
			set
			{
				// FromArgb keeps the RGB and replaces only A; for example, 128 on opaque red gives
				// half-transparent red.
				if (value != color.A)
				{
					color = Color.FromArgb(value, color);
				}
			}
		}

		public bool IsTranslucent()
		{
			return Alpha < byte.MaxValue;
		}
	}
}
