/*
 * Checks KUIDHelper: new KUIDs are unique 32-character lowercase hex strings. It also checks the
 * map from new KUID to old KUID, where a later mapping for the same new KUID replaces the earlier
 * one, and the per-type event lists.
 */
using Xunit;

namespace Box2FlexConverter.Tests
{
    public class KUIDHelperTests
    {
        [Fact]
        public void NewKUIDsAreUniqueThirtyTwoHexCharacters()
        {
            string first = KUIDHelper.generateKUID();
            string second = KUIDHelper.generateKUID();

            Assert.Matches("^[0-9a-f]{32}$", first);
            Assert.NotEqual(first, second);
        }

        [Fact]
        public void OldKUIDIsFoundByTheNewOneAndTheLastMappingWins()
        {
            string newKUID = KUIDHelper.generateKUID();
            // A KUID with no mapping gives null.
            Assert.Null(KUIDHelper.getOldKUID(newKUID));

            KUIDHelper.addKUIDToDictionary("old1", newKUID);
            Assert.Equal("old1", KUIDHelper.getOldKUID(newKUID));

            // A second mapping for the same new KUID does not throw and overrides the first.
            KUIDHelper.addKUIDToDictionary("old2", newKUID);
            Assert.Equal("old2", KUIDHelper.getOldKUID(newKUID));
        }

        [Fact]
        public void EventListsAreKnownPerWidgetType()
        {
            Assert.Contains("onTouchEnd", KUIDHelper.getEventList("FlexContainer"));
            // A known type without an event list and an unknown type both give null.
            Assert.Null(KUIDHelper.getEventList("Label"));
            Assert.Null(KUIDHelper.getEventList("NoSuchWidget"));
        }
    }
}
