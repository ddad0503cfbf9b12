/*
 * Checks that a script text's dot references are gathered into the shared AllRiskyReferences list,
 * each with its full reference, widget ID, root form, property name and value.
 */
using System.Linq;
using Xunit;

namespace Box2FlexConverter.Tests
{
    public class UtilsTests
    {
        [Fact]
        public void RiskyReferencesAreFoundWithTheirWidgetTypeAndValue()
        {
            // The list is static and shared across tests, so it is emptied before and after to
            // keep runs independent.
            AppSharedData.AllRiskyReferences.Clear();

            Utils.GetAllDotReferences("frmHome.hbox1.margin = [1, 2,3 ,4];\nhbox2.containerWeight = 50;\nfrmHome.vbox3.containerHeightReference = 1;\nlbl1.text = \"x\";", null);

            RiskyReference[] found = AppSharedData.AllRiskyReferences.ToArray();
            // Four assignments are given but three are expected; the lbl1.text assignment is not
            // recorded.
            Assert.Equal(3, found.Length);
            Assert.Equal("frmHome.hbox1", found[0].Reference);
            Assert.Equal("hbox1", found[0].WidgetID);
            Assert.Equal("frmHome", found[0].RootWidgetID);
            Assert.Equal("margin", found[0].Type);
            // The bracketed margin list, despite uneven spacing, is expected as its numbers joined
            // by dots.
            Assert.Equal("1.2.3.4", found[0].Value);
            Assert.Equal("containerWeight", found[1].Type);
            Assert.Equal("50", found[1].Value);
            Assert.Equal("containerHeightReference", found[2].Type);
            AppSharedData.AllRiskyReferences.Clear();
        }
    }
}
