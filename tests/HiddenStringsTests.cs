using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

public class HiddenStringsTests
{
    /// <summary>The program's own answer for a hidden string (here its placeholder).</summary>
    internal static string HiddenString(int id)
    {
        return (string)typeof(ConfirmDialog).Assembly.GetType("StringLookup")
            .GetMethod("GetString", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public, null, new[] { typeof(int) }, null)
            .Invoke(null, new object[] { id });
    }

    // The dialog names its texts, its resource keys and its image resource only by hidden ids.
    [Fact]
    public void ConfirmDialogOpensWithItsHiddenTextsAndImages()
    {
        using (ConfirmDialog dialog = new ConfirmDialog(true))
        {
            dialog.Show();
            Application.DoEvents();

            Assert.True(dialog.Visible);
            PictureBox picture = dialog.Controls.OfType<PictureBox>().Single();
            Assert.NotNull(picture.Image);
            Assert.NotNull(picture.InitialImage);
            string[] texts = dialog.Controls.Cast<Control>().Select(c => c.Text).ToArray();
            Assert.Contains(HiddenString(-766013285), texts);
            Assert.Contains(HiddenString(-766013167), texts);
            Assert.Equal(HiddenString(-766012733), dialog.Text);
        }
    }
}
