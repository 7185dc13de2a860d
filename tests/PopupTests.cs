using UnityEngine;
using Xunit;

namespace Tests
{
    public class PopupTests
    {
        [Fact]
        public void CommonPopupShowsOneOrTwoButtonsAndCloses()
        {
            using (new Game("WorkWithHouseScene"))
            {
                int ok = 0, no = 0;
                PopupHandler.Instance.ShowCommonPopup("Title", "Text", () => ok++, null, null, "Ok", null);
                Game.Settle();
                Assert.Contains("Popup: CommonPopup(Clone)", Example.Host.Look());
                Assert.Null(Example.Host.Find("YesButton"));
                Assert.False(RaycastHandler.CAN_CLICK);
                Example.Host.Command("tap OkButton");
                Assert.Equal(1, ok);

                PopupHandler.Instance.ShowCommonPopup("Sure?", "Text", null, () => { }, () => no++, "Yes", "No");
                Game.Settle();
                Assert.Null(Example.Host.Find("OkButton"));
                Assert.Equal("No", Example.Host.Find("NoButton/Label").GetComponent<TMPro.TMP_Text>().text);
                Example.Host.Command("tap NoButton");
                Assert.Equal(1, no);

                PopupHandler.Instance.HideCommonPopup();
                Game.Settle();
                Assert.DoesNotContain("CommonPopup", Example.Host.Look());
                Assert.True(RaycastHandler.CAN_CLICK);
            }
        }
    }
}
