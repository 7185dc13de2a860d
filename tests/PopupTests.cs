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
    
        [Fact]
        public void LoadingCurtainCallsBackAfterEachPartAndShowsAQuote()
        {
            using (new Game("LoadingScene"))
            {
                var loading = LoadingHandler.instance;
                bool covered = false, opened = false;
                loading.PlayFirstAndSecondAnimation(() => covered = true);
                EnginePlayer.Run(0.1f);
                Assert.False(covered);
                EnginePlayer.Run(2f);
                Assert.True(covered);
                Assert.Equal(1f, loading.curtain.alpha);
                Assert.False(string.IsNullOrEmpty(loading.quote.GetComponent<QuoteRandomizer>().quoteText.text));
                loading.PlayThirdAnimation(() => opened = true);
                EnginePlayer.Run(2f);
                Assert.True(opened);
                Assert.Equal(0f, loading.curtain.alpha);
            }
        }
    }
}
