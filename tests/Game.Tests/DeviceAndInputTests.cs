/*
 * Tests that HButton treats a press held 0.5 seconds as long and one held 0.1 seconds as a tap. It
 * also checks that device answers reach their callbacks only after frames run, and that a callback
 * given no answer gets a timeout.
 */
using LitJson;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class DeviceAndInputTests
{
    [Fact]
    public void ButtonTellsALongPressFromATap()
    {
        PlayerLoop.Reset();
        var go = new GameObject("Photo", typeof(Image));
        var button = go.AddComponent<HButton>();
        bool? longPress = null;
        // longPress starts null, and Assert.False fails on null, so the first check also proves
        // the callback ran.
        button.onClick += isLong => longPress = isLong;
        var pointer = new PointerEventData(EventSystem.current);

        button.OnPointerDown(pointer);
        Player.Wait(0.1f);
        button.OnPointerUp(pointer);
        Assert.False(longPress);

        button.OnPointerDown(pointer);
        Player.Wait(0.5f);
        button.OnPointerUp(pointer);
        Assert.True(longPress);
    }

    [Fact]
    public void DeviceAnswersReachTheirCallbackAndSilentOnesTimeOut()
    {
        using (new GameRun())
        {
            string channel = SDKUnityCore.instance.GetChannelID();
            Assert.False(string.IsNullOrEmpty(channel));

            JsonData login = null;
            SDKUnityCore.instance.InitSDK(data => login = data, "guest");
            // The login answer is not delivered inside InitSDK.
            Assert.Null(login);
            Player.Wait(0.1f);
            Assert.Equal("OK", login["STATUS"].ToString());
            Assert.False(string.IsNullOrEmpty(login["ID"].ToString()));

            JsonData late = null;
            // No answer by 1 second, then Timeout by 3 seconds, fits a 2-second limit from the
            // second argument.
            HCallbackHelper.AddCallback(data => late = data, 2);
            Player.Wait(1f);
            Assert.Null(late);
            Player.Wait(2f);
            Assert.Equal("Timeout", late["REASON"].ToString());
        }
    }
}
