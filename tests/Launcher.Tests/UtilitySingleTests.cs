/*
 * Checks the static helpers of UtilitySingle one at a time with direct calls. It covers number
 * parsing with a fallback, version comparison, finding version folders under a temporary
 * directory, and disposing a control's children.
 */
using CommonHelper.SingleClass;
using System;
using System.IO;
using System.Linq;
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
            // The second argument is the fallback for null, blank or non-numeric text, so 4a gives
            // -1, not 4.
            Assert.Equal(-1, UtilitySingle.ToInt(null, -1));
            Assert.Equal(-1, UtilitySingle.ToInt("  ", -1));
            Assert.Equal(-1, UtilitySingle.ToInt("4a", -1));
        }

        [Fact]
        public void CompareVersion_IsTrueOnlyWhenTheFirstIsGreater()
        {
            // Parts compare as numbers: 10 beats 9, though "10" sorts before "9" as text.
            Assert.True(UtilitySingle.CompareVersion("v2.10", "v2.9"));
            Assert.True(UtilitySingle.CompareVersion("v2.0", "v1.9"));
            // A longer version whose leading parts are equal counts as greater.
            Assert.True(UtilitySingle.CompareVersion("v1.2.1", "v1.2"));
            // Equal versions give false, so the comparison is strict.
            Assert.False(UtilitySingle.CompareVersion("v1.2", "v1.2"));
            Assert.False(UtilitySingle.CompareVersion("v1.9", "v2.0"));
            Assert.False(UtilitySingle.CompareVersion("v1.2", "v1.2.1"));
        }

        [Fact]
        public void GetRevisionList_ReturnsTheBareNamesOfVersionFolders()
        {
            string root = Path.Combine(Path.GetTempPath(), "revisions-" + Guid.NewGuid().ToString("N"));
            try
            {
                // v1 lacks a dot, x1.2 has the wrong prefix and v1.2a has a non-numeric part, so
                // only two of these names are expected back.
                foreach (string name in new[] { "v1.2", "v1.2.3", "v1", "x1.2", "v1.2a" })
                {
                    Directory.CreateDirectory(Path.Combine(root, name));
                }
                // A file named like a version must be left out, since only folders are expected.
                File.WriteAllText(Path.Combine(root, "v2.0"), "");

                // Sorted here so that the test does not depend on the order of the returned names.
                Assert.Equal(new[] { "v1.2", "v1.2.3" }, UtilitySingle.GetRevisionList(root).OrderBy(n => n));
            }
            finally
            {
                Directory.Delete(root, true);
            }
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
            // Passing null must not throw, or the test fails.
            UtilitySingle.DisposeControls(null);
        }
    }
}
