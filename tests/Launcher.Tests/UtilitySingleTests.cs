using CommonHelper.SingleClass;
using System.Windows.Forms;
using Xunit;

namespace Launcher.Tests
{
    public class UtilitySingleTests
    {
        [Fact]
        public void ToInt_ParsesNumbersAndFallsBackToTheDefault()
        {
            Assert.Equal(42, UtilitySingle.ToInt("42"));
            Assert.Equal(-1, UtilitySingle.ToInt(null, -1));
            Assert.Equal(-1, UtilitySingle.ToInt("  ", -1));
            Assert.Equal(-1, UtilitySingle.ToInt("4a", -1));
        }

        [Fact]
        public void DisposeControls_RemovesAndDisposesChildren_AndIgnoresNull()
        {
            using (Panel panel = new Panel())
            {
                Button first = new Button();
                Label second = new Label();
                panel.Controls.Add(first);
                panel.Controls.Add(second);

                UtilitySingle.DisposeControls(panel);

                Assert.Empty(panel.Controls);
                Assert.True(first.IsDisposed);
                Assert.True(second.IsDisposed);
            }
            UtilitySingle.DisposeControls(null);
        }
    }
}
