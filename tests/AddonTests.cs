/*
 * Runs the game's add-ons inside a live scene and checks the review prompt, purchases verified
 * against the local payload server, LiveOps push and popups, and chat. Each test begins with
 * Play.Load, which wipes device state, and most step a frame before using an add-on, since a
 * purchase made earlier is refused. Play.Load(false), with or without Engine.Quit first, starts a
 * new scene while PlayerPrefs, reachability and pending store purchases carry over, which is how
 * persistence is checked. Verification finishes on a background HTTP request, so purchase tests
 * wait with Play.Until rather than a fixed frame count.
 */
using System.Linq;
using Facebook.Unity;
using IgaworksUnityAOS;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class AddonTests
{
    /// <summary>
    /// Looks T up on addon.ins each call, so after a reload it reads the new scene's add-on.
    /// </summary>
    static T Addon<T>() where T : Component => addon.ins.GetComponent<T>();
    /// <summary>
    /// The tests treat an empty warning text as "no prompt shown".
    /// </summary>
    static string Warning => ui.ins.warning.text.text;

    [Fact]
    public void Review_prompt_waits_for_time_term_and_yes_marks_the_player_reviewed()
    {
        Play.Load();
        Play.Frames(1);
        addon_review review = Addon<addon_review>();
        // Right after load, Show raises nothing, so the prompt is gated on elapsed time.
        review.Show();
        Assert.Equal("", Warning);
        // A single frame with a 900-second delta carries the clock past that wait.
        Play.Frames(1, 900f);
        review.Show();
        Assert.Equal(stringFormat.get_language("warning_reviewApp"), Warning);
        // Yes sets reviewed and clears the prompt; after another long frame Show stays silent for
        // a reviewed player.
        ui.ins.warning.On_Yes();
        Assert.True(player.ins.setting.reviewed);
        Assert.Equal("", Warning);
        Play.Frames(1, 900f);
        review.Show();
        Assert.Equal("", Warning);
    }

    [Fact]
    public void Review_count_lasts_through_PlayerPrefs_and_stops_at_num_max()
    {
        Play.Load();
        // Each pass restarts the app: the first three passes (i = 0, 1, 2) expect a prompt, and
        // the fourth expects none. The count of shown prompts therefore survives Engine.Quit in
        // PlayerPrefs and stops after three.
        for (int i = 0; i < 4; i++)
        {
            Play.Frames(2, 900f);
            Addon<addon_review>().Show();
            Assert.Equal(i < 3, Warning != "");
            // No closes the prompt without marking the player reviewed, so the next launch may ask
            // again.
            if (i < 3) ui.ins.warning.On_No();
            Engine.Quit();
            Play.Load(false);
        }
    }

    [Fact]
    public void Paid_purchase_is_verified_rewarded_recorded_and_confirmed()
    {
        Play.Load();
        // The store completes a purchase only when pays is true; the unpaid test below leaves it
        // false.
        UnityPurchasing.pays = true;
        Play.Frames(1);
        addon.ins.iap.Purchase(data.ins.iap.Get_element("gem_100"));
        // Verification posts to the server off the main thread, so frames are stepped until the
        // record appears.
        Play.Until(() => player.ins.iap.purchased.Count == 1);
        Assert.Equal("iap_gem_100", player.ins.iap.purchased[0].name);
        Assert.Equal(100, player.ins.currency.amounts["gem"]);
        // An emptied pending queue means the store purchase was confirmed after the reward. The
        // remaining checks cover the removeAD flag, the 1200 value sent to Facebook, the store
        // back at newPurchaseReady and no loading overlay request left open.
        Assert.Empty(UnityPurchasing.pending);
        Assert.Equal(1, PlayerPrefs.GetInt("player_removeAD"));
        Assert.Equal(1200f, FB.purchases.Last());
        Assert.Equal(addon_iap_unity.State.newPurchaseReady, Addon<addon_iap_unity>().state);
        Assert.Equal(0, ui.ins.loading.num_loadRequest);
    }

    [Fact]
    public void Unpaid_purchase_fails_and_grants_nothing()
    {
        Play.Load();
        Play.Frames(1);
        addon.ins.iap.Purchase(data.ins.iap.Get_element("gem_100"));
        // The state is newPurchasing straight after Purchase; once it returns to newPurchaseReady,
        // five more frames rule out a late reward.
        Assert.Equal(addon_iap_unity.State.newPurchasing, Addon<addon_iap_unity>().state);
        Play.Until(() => Addon<addon_iap_unity>().state == addon_iap_unity.State.newPurchaseReady);
        Play.Frames(5);
        Assert.Empty(player.ins.iap.purchased);
        Assert.Empty(player.ins.currency.amounts);
        Assert.Empty(UnityPurchasing.pending);
    }

    [Fact]
    public void Event_product_grants_the_running_events_skins()
    {
        Play.Load();
        UnityPurchasing.pays = true;
        // The running event is set before the first frame, so event_001 grants both of its skins;
        // the purchase is also expected to leave 300 gems.
        addon.ins.www.events_skin = new data_events_element { name = "spring", currency = "gem" };
        addon.ins.www.events_skin.skins.AddRange(new[] { "skin_a", "skin_b" });
        Play.Frames(1);
        addon.ins.iap.Purchase(data.ins.iap.Get_element("event_001"));
        Play.Until(() => player.ins.skin.owned.Count == 2);
        Assert.Equal(300, player.ins.currency.amounts["gem"]);
    }

    [Fact]
    public void Purchase_is_refused_before_initialisation_or_sign_in_and_on_an_unreachable_server()
    {
        Play.Load();
        data_iap_element gem = data.ins.iap.Get_element("gem_100");
        // With no frame stepped yet, Purchase is refused and the state stays processPending.
        addon.ins.iap.Purchase(gem);
        Assert.Equal(addon_iap_unity.State.processPending, Addon<addon_iap_unity>().state);
        Play.Frames(1);
        // Clearing the local user's authenticated flag also keeps the state at processPending,
        // while addon.ins.social.isConnected still reads true.
        Social.localUser.authenticated = false;
        addon.ins.iap.Purchase(gem);
        Assert.Equal(addon_iap_unity.State.processPending, Addon<addon_iap_unity>().state);
        Assert.True(addon.ins.social.isConnected);

        // Nothing listens on loopback port 1, so the verification POST fails. The purchase ends
        // back at newPurchaseReady with the needConnect alert and no loading request left open.
        addon.ins.daeri.address = "http://127.0.0.1:1/";
        addon.ins.iap.Purchase(gem);
        Play.Until(() => Addon<addon_iap_unity>().state == addon_iap_unity.State.newPurchaseReady);
        Assert.Equal(stringFormat.get_language("alert_daeri_needConnect"), ui.ins.alert.text.text);
        Assert.Equal(0, ui.ins.loading.num_loadRequest);
    }

    [Fact]
    public void Purchase_still_pending_when_the_store_starts_again_is_processed_then()
    {
        Play.Load();
        UnityPurchasing.pays = true;
        Play.Frames(1);
        addon.ins.iap.Purchase(data.ins.iap.Get_element("gem_550"));
        // Going offline right after a paid Purchase leaves it queued in UnityPurchasing.pending
        // with nothing granted.
        Application.internetReachability = NetworkReachability.NotReachable;
        Play.Until(() => UnityPurchasing.pending.Count == 1);
        Play.Frames(5);
        Assert.Empty(player.ins.iap.purchased);

        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        // A load without clean keeps that queue, so once back online the new store run processes
        // it and grants 550 gems.
        Play.Load(false);
        Play.Until(() => player.ins.iap.purchased.Count == 1);
        Assert.Equal(550, player.ins.currency.amounts["gem"]);
        Assert.Empty(UnityPurchasing.pending);
    }

    [Fact]
    public void Push_state_and_GUID_reach_the_SDK_popups_show_and_pause_ends_the_session()
    {
        Play.Load();
        Play.Frames(1);
        // After one frame the SDK holds the GUID as its user id, and push starts enabled.
        Assert.Equal(addon.ins.setting.GUID_ID, IgaworksUnityPluginAOS.Common.userId);
        Assert.True(IgaworksUnityPluginAOS.LiveOps.pushEnabled);
        // Set_Push turns push off here; Load(false) keeps that choice, so push is still off in the
        // next scene.
        Addon<addon_igaworks>().Set_Push();
        Assert.False(IgaworksUnityPluginAOS.LiveOps.pushEnabled);
        Play.Load(false);
        Play.Frames(1);
        Assert.False(IgaworksUnityPluginAOS.LiveOps.pushEnabled);

        // Cleared first so the assertion sees only this Popup call.
        IgaworksUnityPluginAOS.LiveOps.popupShown = null;
        Addon<addon_igaworks>().Popup();
        Assert.Equal(addon_igaworks.POPUP_KEY, IgaworksUnityPluginAOS.LiveOps.popupShown);
        // Pausing closes the SDK session and resuming opens it again.
        Engine.Pause(true);
        Assert.False(IgaworksUnityPluginAOS.Common.sessionOpen);
        Engine.Pause(false);
        Assert.True(IgaworksUnityPluginAOS.Common.sessionOpen);
    }

    [Fact]
    public void Chat_message_comes_back_to_its_room_and_an_empty_korean_room_is_refused()
    {
        Play.Load();
        Play.Frames(1);
        addon_sendbird chat = Addon<addon_sendbird>();
        // An empty room name with KOREAN is refused and leaves the chat disconnected.
        chat.Connect("", addon_sendbird.KOREAN);
        Assert.False(chat.isConnected);
        chat.Connect("lobby", addon_sendbird.KOREAN);
        Assert.True(chat.isConnected);
        // The echo carries the blue nickname prefix, and '<' turns into a space, so "hello <b>"
        // comes back as "hello  b>".
        chat.Send("hello <b>");
        Assert.Equal($"<blue>{addon.ins.social.nickname}:</blue> hello  b>", chat.list_message.Last().text);
    }

    [Fact]
    public void Banned_senders_stay_hidden_through_quit_and_the_list_keeps_list_message_max()
    {
        Play.Load();
        Play.Frames(1);
        addon_sendbird chat = Addon<addon_sendbird>();
        // Banning one's own id and nickname, then restarting, shows that the ban persists: the new
        // scene drops the sender's own message.
        chat.Add_Ban(chat.id, addon.ins.social.nickname);
        Engine.Quit();
        Play.Load(false);
        Play.Frames(1);
        chat = Addon<addon_sendbird>();
        chat.Connect("lobby", addon_sendbird.KOREAN);
        int count = chat.list_message.Count;
        chat.Send("hidden");
        Assert.Equal(count, chat.list_message.Count);

        chat.list_message_max = 3;
        for (int i = 0; i < 5; i++) chat.Add_Text("line " + i);
        Assert.Equal(new[] { "line 2", "line 3", "line 4" }, chat.list_message.Select(m => m.text));
    }

    [Fact]
    public void A_change_of_network_disconnects_the_chat()
    {
        Play.Load();
        Play.Frames(1);
        addon_sendbird chat = Addon<addon_sendbird>();
        chat.Connect("lobby", addon_sendbird.KOREAN);
        // Twenty seconds on the same network keep the chat connected; one frame after reachability
        // changes, it disconnects and posts "Disconnected".
        Play.Frames(2, 10f);
        Assert.True(chat.isConnected);
        Application.internetReachability = NetworkReachability.ReachableViaCarrierDataNetwork;
        Play.Frames(1, 10f);
        Assert.False(chat.isConnected);
        Assert.Equal("Disconnected", chat.list_message.Last().text);
    }
}
