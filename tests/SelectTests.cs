/*
 * Drives the role-select and unlock screens through scene and input commands, then reads their
 * widgets and the stored PlayerPrefs. Each test first resets with OpenRoleSelect at a chosen gold
 * amount. It then swipes the role row one slot per 200-pixel swipe and clicks handlers by name.
 * Buying moves to LockRole; going back returns to RoleSelect, then Hall, and finally into a round
 * with the chosen avatar.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Role select and the unlock screen, through the example's scenes and commands.</summary>
public class SelectTests : GameTest
{
    /// <summary>
    /// The lookup runs on every read, so after each scene load it finds that scene's Select.
    /// </summary>
    static Select Screen => Object.FindObjectOfType<Select>();

    static void OpenRoleSelect(int gold)
    {
        // Gold is stored after Commands.Start and before the scene loads, so the screen opens with
        // that amount already saved.
        Commands.Start();
        PlayerPrefs.SetInt("Gold", gold);
        Run("scene RoleSelect", "frames 2");
        Assert.Equal("RoleSelect", Scene);
    }

    [Fact]
    public void Role_select_stands_every_role_in_a_row_and_swipes_between_them()
    {
        OpenRoleSelect(0);
        Transform row = Screen.player_sp;
        Assert.Equal(Scenes.RoleIds.Length, row.childCount);
        // The roles stand 1.8 apart, which is the distance one swipe moves the row.
        Assert.Equal(1.8f, row.GetChild(1).position.x - row.GetChild(0).position.x, 3);
        Assert.False(Screen.BtnGoldBuy.activeSelf);

        // One swipe left shifts the row to -1.8, onto a locked role that costs 50 gold and shows
        // its task progress of 0 out of 5 rounds.
        Run("swipe -200");
        Assert.Equal(-1.8f, row.position.x, 3);
        Assert.True(Screen.BtnGoldBuy.activeSelf);
        Assert.Equal("50", Screen.txt_gold.text);
        Assert.True(Screen.task.activeSelf);
        Assert.Equal("累计完成0/<color=red>5</color>局游戏", Screen.Task_txt.text);

        // Swiping back returns the row to 0, where the first role shows no task.
        Run("swipe 200");
        Assert.Equal(0, row.position.x, 3);
        Assert.False(Screen.task.activeSelf);
    }

    [Theory]
    [InlineData(1, true)]
    [InlineData(2, true)]
    [InlineData(3, false)]
    public void A_locked_role_shows_the_gold_button_unless_it_is_sold_for_rmb_only(int swipes, bool goldButton)
    {
        OpenRoleSelect(0);
        // In all three cases the rmb button stays hidden and the task shows; only the third role
        // hides the gold button.
        for (int i = 0; i < swipes; i++)
            Run("swipe -200");
        Assert.Equal(goldButton, Screen.BtnGoldBuy.activeSelf);
        Assert.False(Screen.BtnRmbBuy.activeSelf);
        Assert.True(Screen.task.activeSelf);
    }

    [Theory]
    [InlineData(49, 1)]     // Retro_01 for 50 gold: too little, and its rmb button is hidden
    [InlineData(1000, 3)]   // Retro_04 is sold for rmb only: both buttons hidden
    public void Buying_with_too_little_gold_or_from_a_hidden_button_does_nothing(int gold, int swipes)
    {
        OpenRoleSelect(gold);
        for (int i = 0; i < swipes; i++)
            Run("swipe -200");
        // Both buy buttons are clicked. The scene, the gold, the chosen role name and NowIndex
        // must all stay as they were.
        Run("click Select.OnBtnGold", "click Select.OnBtnRmb", "frames 1");
        Assert.Equal("RoleSelect", Scene);
        Assert.Equal(gold, PlayerPrefs.GetInt("Gold"));
        Assert.Equal("", PlayerPrefs.GetString("NowRoleName"));
        Assert.Equal(0, PlayerPrefs.GetInt("NowIndex"));
    }

    [Fact]
    public void A_buy_unlocks_the_role_shows_it_and_the_next_round_uses_it()
    {
        OpenRoleSelect(120);
        // A buy with 120 gold leaves 70 after the price of 50 and opens LockRole showing Retro_01.
        Run("swipe -200", "click Select.OnBtnGold", "frames 2");
        Assert.Equal("LockRole", Scene);
        Assert.Equal(70, PlayerPrefs.GetInt("Gold"));
        Assert.Equal("Retro_01", PlayerPrefs.GetString("NowRoleName"));
        Assert.Equal("Retro_01", Object.FindObjectOfType<UnlockRole>().Role_sp.GetChild(0).name);
        Assert.Equal("0", SavedRole("Retro_01").StartState);

        Run("click UnlockRole.OnBtnBack", "frames 2");
        Assert.Equal("RoleSelect", Scene);
        // Back lands on RoleSelect with the bought role still centred at -1.8.
        Assert.Equal(-1.8f, Screen.player_sp.position.x, 3);
        Run("click Select.OnBtnBack", "frames 2");
        Assert.Equal("Hall", Scene);
        Assert.Equal("Retro_01", PlayerPrefs.GetString("NowRoleName"));

        // The next round's player uses the Retro_01 avatar.
        Run("click PopCrashManager.EnterGame", "frames 4");
        Assert.Equal("Retro_01(Clone)", Player.GetAvatar().name);
    }

    [Fact]
    public void Back_keeps_only_an_unlocked_role_as_the_players()
    {
        OpenRoleSelect(0);
        // Backing out while a locked role is centred leaves no role name stored.
        Run("swipe -200", "click Select.OnBtnBack", "frames 2");
        Assert.Equal("Hall", Scene);
        Assert.Equal("", PlayerPrefs.GetString("NowRoleName"));
    }
}
