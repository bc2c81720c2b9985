using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TitleAndMatchTests
{
	[Fact]
	public void J4_ProfileLoadsSavesAndShowsGold()
	{
		Engine.Reset();
		PlayerPrefs.SetString("csd", "{\"lv\":3,\"nick\":\"Bob\",\"gold\":250}");
		PlayerPrefs.SetString("userS", "{\"pawns\":[]}");
		var user = Build.Go("User").AddComponent<User>();
		var second = Build.Go("User2").AddComponent<User>();
		var gold = Build.Go("UiGold");
		var txtGold = Build.Text("Text", gold.transform);
		gold.AddComponent<UiGold>();
		var root = Build.Go("profile", null, false);
		var popup = Build.Ui("popup", root.transform);
		var txt = Build.Text("txt", popup.transform);
		var profile = Build.Set(Build.Set(root.AddComponent<UiUserProfile>(), "popupGo", popup), "txt_profile", txt);
		root.SetActive(true);
		Engine.Step();

		Assert.Same(user, User.ins);
		Assert.True(second == null);
		Assert.Equal("Bob", user.csd.nick);
		user.AddGold(50);
		Assert.Equal("300", txtGold.text);
		user.SaveAllAndSync();
		Assert.Contains("\"gold\":300", PlayerPrefs.GetString("csd"));
		Assert.Contains("\"pawns\":[]", PlayerPrefs.GetString("userS"));
		profile.Toggle(true);
		Assert.Equal("Nick : Bob\nLv : 3\nGold : 300\nKills : 0\nDeaths : 0", txt.text);
	}
}
