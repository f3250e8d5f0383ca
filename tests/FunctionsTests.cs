/*
 * Unit tests for the helpers the workflow rests on: parsing query-string style parameters, the
 * case-insensitive ParameterCollection, value conversions, the MD5 digest, VAT arithmetic, node
 * lookup by path and the per-node user-role table. Only the last two tests touch the example site,
 * so only they call Example.Reset first.
 */
using System.Collections.Generic;
using System.Linq;
using ExtendedWorkFlow.Helpers;
using umbraco.DataLayer;
using Xunit;

namespace ExtendedWorkFlow.Tests
{
    /// <summary>
    /// The helpers the workflow rests on: Functions, ParameterCollection and WorkFlowHelper.
    /// </summary>
    public class FunctionsTests
    {
        [Fact]
        public void GetParametersSplitsPairsAndDecodesThem()
        {
            // The expected values spell out the parsing rules: pairs are split on &, keys match
            // without regard to case, values are URL-decoded, anything after a second = in a pair
            // is dropped, and both a key without = and an absent key read as an empty string.
            ParameterCollection _Parameters = Functions.GetParameters("Subject=Hello%20there&to=a=b&deep");

            Assert.Equal("Hello there", _Parameters["subject"].Value);
            Assert.Equal("a", _Parameters["TO"].Value);
            Assert.Equal(string.Empty, _Parameters["deep"].Value);
            Assert.Equal(string.Empty, _Parameters["missing"].Value);
        }

        [Fact]
        public void ParameterCollectionKeepsOneEntryPerKeyIgnoringCase()
        {
            ParameterCollection _Parameters = new ParameterCollection();
            _Parameters.Add("Key", "1");

            // A key that differs only in case is expected to return 0 and replace the existing
            // value rather than add a second entry.
            Assert.Equal(0, _Parameters.Add("KEY", "2"));
            Assert.Equal("2", _Parameters["key"].Value);
            // Remove matches on key and value: removing KEY with the old value 1 leaves the entry,
            // and only the current value 2 removes it.
            _Parameters.Remove(new KeyValuePair<string, string>("KEY", "1"));
            Assert.Single(_Parameters);
            _Parameters.Remove(new KeyValuePair<string, string>("KEY", "2"));
            Assert.Empty(_Parameters);
        }

        /// <summary>
        /// The strings Yes, 1 and true and the number 2 count as true; the string 0, the number 0
        /// and null count as false.
        /// </summary>
        [Theory]
        [InlineData("Yes", true)]
        [InlineData("1", true)]
        [InlineData("true", true)]
        [InlineData(2, true)]
        [InlineData("0", false)]
        [InlineData(0, false)]
        [InlineData(null, false)]
        public void ToBoolReadsTheValuesTheNodesStore(object Value, bool Expected)
        {
            Assert.Equal(Expected, Functions.ToBool(Value));
        }

        [Fact]
        public void ToIntGivesZeroForWhatIsNoWholeNumber()
        {
            Assert.Equal(1120, Functions.ToInt("1120"));
            // A decimal string and DBNull both give 0 instead of throwing.
            Assert.Equal(0, Functions.ToInt("1.5"));
            Assert.Equal(0, Functions.ToInt(System.DBNull.Value));
        }

        [Fact]
        public void ToMD5GivesTheDigestInHex()
        {
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Functions.ToMD5("abc"));
        }

        [Fact]
        public void CalculateVATFindsTheVATInAGrossAmountAndNoneAtARateOfZero()
        {
            // With the true flag, 117.5 is treated as a gross amount at a rate of 0.175, so its
            // VAT share is 117.5 - 117.5 / 1.175 = 17.5; a rate of 0 gives no VAT.
            Assert.Equal(17.5, Functions.CalculateVAT(117.5, 0.175, true));
            Assert.Equal(0, Functions.CalculateVAT(117.5, 0, true));
        }

        [Fact]
        public void GetNodeFromPathFindsNodesByNameUnderTheRoot()
        {
            Example.Reset();

            // Paths are node names from the content root, and a path that matches nothing gives a
            // node with id -1 instead of null.
            Assert.Equal(1100, Functions.GetNodeFromPath("/WorkFlow").Id);
            Assert.Equal(Example.ABOUT, Functions.GetNodeFromPath("/Home/About us").Id);
            Assert.Equal(-1, Functions.GetNodeFromPath("/Nowhere").Id);
        }

        [Fact]
        public void UserRolesAreListedAddedAndRemovedPerNode()
        {
            Example.Reset();
            // Adds role t for user 1 on Review and removes role u for Bob before the roles are
            // read back.
            WorkFlowHelper.AddUserRoleToNode(Example.REVIEW, 1, "t");
            WorkFlowHelper.RemoveUserRoleFromNode(Example.REVIEW, Example.BOB, "u");

            List<string> _Roles = new List<string>();
            using (IRecordsReader _Reader = WorkFlowHelper.GetUserRoles(Example.REVIEW))
                while (_Reader.Read())
                    _Roles.Add(_Reader.GetString("uid") + " " + _Reader.GetString("name"));
            // Each row's uid joins the id and the role type with a colon; exactly one row is
            // expected, so Bob is left with no role on Review.
            Assert.Equal(new[] { "1:t admin(type)" }, _Roles);
        }
    }
}
