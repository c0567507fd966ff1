/*
 * Builds list data with rows A, B and C on page 1 of 3 and feeds it through the MobileApp helper.
 * Checks the grid's position and page numbers and the navigation passed on. Checks what is sent
 * back for paging and for a lookup finished with Enter or Escape, and the row order after clicks
 * on a column header.
 */
using System.Linq;
using System.Windows.Forms;
using Briradex.DynamicMobile;
using Briradex.DynamicMobile.ControlInfo;
using Briradex.DynamicMobile.Controls;
using Xunit;

namespace Tests.DynamicMobile
{
    [Collection("DynamicMobile")]
    public class DynamicDataGridTests
    {
        /// <summary>
        /// The text begins inside an open tag: the caller's attributes go before its closing
        /// "&gt;", and the Record and Table elements follow.
        /// </summary>
        static string ListData(string attributes)
        {
            // The Amount of row i is (3 - i) + ".5": A gets 3.5, B 2.5, C 1.5, so sorting by
            // Amount reverses the row order.
            string rows = string.Concat(new[] { "A", "B", "C" }.Select((p, i) =>
                "<Row Position='" + p + "'><Fields><Field Id='No'><Value xsi:type='xsd:string'>" + p + "</Value></Field>"
                + "<Field Id='Amount'><Value xsi:type='xsd:decimal'>" + (3 - i) + ".5</Value></Field></Fields></Row>"));
            // Position B is the current row; Page 1 of MaxPage 3 leaves room for paging;
            // SequenceId 7 must come back in what the app sends.
            return "Id='LIST' Position='B' SequenceId='7' " + attributes + "><Record /><Table Page='1' MaxPage='3'><Rows>" + rows + "</Rows></Table>";
        }

        // A page of a list is shown at the server's position with its page number; the paging
        // buttons send the page wanted.
        [Fact]
        public void ShowsPageAndSendsPaging()
        {
            using (var app = new MobileApp())
            {
                app.Update(ListData("Navigation='Both'"));
                var grid = app.Control<DynamicDataGrid>("G");
                Assert.Equal("B", grid.Position);
                Assert.Equal(1, grid.PageNo);
                Assert.Equal(3, grid.MaxPageNo);
                Assert.Equal(NavigationEnabled.Both, app.Navigation.Last().Navigation);

                // A NAV_NEXT click must send exactly one NextPage request for form LIST that still
                // carries SequenceId 7.
                app.App.ClickToolBar("NAV_NEXT");
                Assert.Equal(SendBackReason.NextPage, app.Sent.Single().Reason);
                Assert.Equal("LIST", app.Sent.Single().Form.Id);
                Assert.Equal(7, app.Sent.Single().Form.SequenceId);
            }
        }

        // A click on a column header sorts by that column, a second click sorts descending.
        [Fact]
        public void HeaderClickSortsRows()
        {
            using (var app = new MobileApp())
            {
                app.Update(ListData(""));
                var grid = app.Control<DynamicDataGrid>("G").Controls.OfType<EvreRex.DataGrid.DataGrid>().Single();
                // The click lands 2 pixels to the right of the first column's width, so it hits
                // the header of the second column, Amount, at y = 5.
                var click = new MouseEventArgs(MouseButtons.Left, 1, grid.TableStyles[0].GridColumnStyles[0].Width + 2, 5, 0);
                var onMouseDown = typeof(Control).GetMethod("OnMouseDown", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                // The currency manager's list follows the sort, so reading row 0 after each click
                // shows the new order.
                var rows = ((CurrencyManager)grid.BindingContext[grid.DataSource]).List;
                onMouseDown.Invoke(grid, new object[] { click });
                // Ascending by Amount, 1.5 comes first, which is row C; the second click sorts
                // descending, and 3.5, row A, leads.
                Assert.Equal("C", ((System.Data.DataRowView)rows[0])["No"]);
                onMouseDown.Invoke(grid, new object[] { click });
                Assert.Equal("A", ((System.Data.DataRowView)rows[0])["No"]);
            }
        }

        // In lookup mode Enter confirms and Escape cancels the lookup with the row moved to.
        [Theory]
        [InlineData(Keys.Return, SendBackReason.LookupOk)]
        [InlineData(Keys.Escape, SendBackReason.LookupCancel)]
        public void FinishesLookupWithCurrentRow(Keys key, SendBackReason reason)
        {
            using (var app = new MobileApp())
            {
                app.Update(ListData("LookupMode='true' LookupForControl='T1'"));
                var grid = app.Control<DynamicDataGrid>("G");
                // One step down from B lands on C, the last row.
                grid.CallNavigate(new Briradex.DynamicMobile.NavigateEventArgs(Keys.Down, 7));
                Assert.Equal("C", grid.Position);
                grid.CallNavigate(new Briradex.DynamicMobile.NavigateEventArgs(key, 7));
                var sent = app.Sent.Single();
                // Return must give LookupOk and Escape LookupCancel, each with position C and the
                // LookupForControl taken from the data, T1.
                Assert.Equal(reason, sent.Reason);
                Assert.Equal("C", sent.Form.Position);
                Assert.Equal("T1", sent.Form.LookupForControl);
            }
        }
    }
}
