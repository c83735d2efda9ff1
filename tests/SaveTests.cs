/*
 * Checks saving and loading through the "json" string in PlayerPrefs. GrowColony builds a colony
 * with every kind of creature, and Saved reads the save back into a fresh Saver with JsonUtility.
 * The tests cover saving when the app is paused, pausing from the menu, leaving to the menu, and
 * Continue with and without a save. Saved must be read after the command that saves, and
 * Host.Start begins the later run that Continue restores into.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SaveTests
{
    // A colony with every kind of creature, food, a stock above a new game's and orders it covers.
    static void GrowColony()
    {
        Player.NewGame();
        // The extra 40 food lets all orders hatch and leaves some still covered.
        Player.Find<Stock>().PutFood(40);
        Player.Run("press Shop createWorker Black", "press Shop createWorker Red", "press Shop createWorker Gold");
        Assert.True(Colony.WaitUntil(() => Player.Count<Guardian>() == 1, 200));
        Enemies.LetOut<Spider>(new Vector3(-30, 20, -2));
        Enemies.LetOut<StrongSpider>(new Vector3(30, -20, -2), 1);
        Enemies.LetOut<Crab>(new Vector3(66, 10, -4));
        // These four Gold orders are queued after the guardian hatched, so the save has pending
        // orders and partial queen progress.
        for (int i = 0; i < 4; i++) Player.Run("press Shop createWorker Gold");
        Player.Run("wait 8");
    }

    static Saver Saved()
    {
        var saver = new Saver();
        // Fields absent from the JSON keep the values a new Saver starts with.
        JsonUtility.FromJsonOverwrite(PlayerPrefs.GetString("json"), saver);
        return saver;
    }

    [Fact]
    public void GoingToTheBackgroundSavesTheWholeColony()
    {
        GrowColony();
        // The pause command must print "Paused", and the save is read only after it.
        Assert.Contains("Paused", Player.Run("pause"));
        var saved = Saved();
        var shop = Player.Find<Shop>();
        Assert.Equal(Player.Count<Worker>(), saved.workers.Count);
        Assert.Equal(1, saved.scouts.Count);
        Assert.Equal(1, saved.guardians.Count);
        Assert.Equal(1, saved.crabs.Count);
        Assert.Equal(Player.Count<Spider>(), saved.spiders.Count);
        Assert.Equal(1, saved.strongSpiders.Count);
        Assert.Equal(Player.Count<Food>(), saved.food.Count);
        Assert.Equal(Player.Find<Stock>().food, saved.foodCount);
        Assert.Equal(1, saved.undegroundWorkers);
        Assert.Equal(shop.orderList.Select(a => a.antType), saved.antOrder);
        Assert.True(saved.currentFood > 0);
        Assert.Equal(shop.currentFood, saved.currentFood);
        // Strong spiders are saved by their parent's position, not the sprite's own.
        Assert.Equal(Player.Find<StrongSpider>().transform.parent.position, saved.strongSpiders[0].position);
    }

    [Fact]
    public void PauseMenuFreezesTheGameShowsTheMagazineAndSavesOnTheWayToTheMenu()
    {
        Player.NewGame();
        // Speed is set to 2 before Escape, so the test can see it restored after the menu closes.
        Player.Run("press GameLogic TimeScaler 2", "key Escape");
        Assert.True(Player.Shown("MenuKeeper") && Player.Shown("Curtain"));
        Assert.Equal(0f, Time.timeScale);
        float time = Time.time;
        // While paused, a click and 3 s of waiting must advance no game time and must not move the
        // camera.
        Player.Run("click Anthill", "wait 3");
        Assert.Equal(time, Time.time);
        Assert.Equal(new Vector3(0, 0, -10), Camera.main.transform.position);
        // The message shows even while the time scale is 0.
        Player.Run("press PauseMenu Magazine", "wait 0.1");
        Assert.Equal("The shop will be available soon", Player.Text("Message"));
        Player.Run("key Escape");
        Assert.False(Player.Shown("MenuKeeper") || Player.Shown("Curtain"));
        Assert.Equal(2f, Time.timeScale);
        Player.Run("press Shop createWorker Red", "press PauseMenu MainMenu", "wait 0.02");
        Assert.Contains("scene 0", Host.Screen());
        // Leaving for the main menu saves, and the single Red order is kept.
        Assert.Equal(new[] { "Red" }, Saved().antOrder);
    }

    /// <summary>
    /// Positions match within 0.2 units in x and y.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual) => Assert.True(Player.Flat(expected, actual) < 0.2f, $"{expected} {actual}");

    [Fact]
    public void ContinueBringsBackTheSavedColonyInALaterStart()
    {
        GrowColony();
        Player.Run("press PauseMenu MainMenu", "wait 0.02");
        var saved = Saved();
        // A second Start stands in for a later launch; PlayerPrefs keeps the save across it.
        Host.Start();
        Player.Run("press MainMenu Continue", "wait 0.02");
        var shop = Player.Find<Shop>();
        Assert.False(Player.Find<MainSession>().isNewGame);
        Assert.Equal(saved.workers.Count, Player.Count<Worker>());
        Near(saved.workers[0].pos, Player.Find<Worker>().transform.parent.position);
        Near(saved.scouts[0].position, Player.Find<Scout>().transform.parent.position);
        Near(saved.guardians[0].position, Player.Find<Guardian>().transform.parent.position);
        Assert.Equal(saved.spiders.Count, Player.Count<Spider>());
        Near(saved.strongSpiders[0].position, Player.Find<StrongSpider>().transform.parent.position);
        Near(saved.crabs[0].position, Player.Find<Crab>().transform.parent.position);
        var food = Object.FindObjectsOfType<Food>().Select(f => f.transform.position).ToList();
        Assert.All(saved.food, f => Assert.Contains(f.positin, food));
        // The stock may be one below the saved count.
        Assert.InRange(Player.Find<Stock>().food, saved.foodCount - 1, saved.foodCount);
        Assert.Equal(saved.antOrder, shop.orderList.Select(a => a.antType));
        // The save's 25+ stock and pending orders rule out a restored game that merely looks like
        // a new one.
        Assert.True(saved.foodCount > 25 && saved.antOrder.Count * 9 > 25);
        Assert.Equal(saved.currentFood, shop.currentFood);
        // The shown ant count is the saved workers plus the scout and the guardian.
        Assert.Equal((saved.workers.Count + 2).ToString(), Player.Text("AntCount"));
    }

    [Fact]
    public void ContinueWithNoSaveStartsANewGame()
    {
        Host.Start();
        // The save is deleted after Start, so Continue finds nothing and falls back to a new game
        // with 25 food.
        PlayerPrefs.DeleteAll();
        Player.Run("press MainMenu Continue", "wait 0.02");
        Assert.True(Player.Find<MainSession>().isNewGame);
        Assert.Equal(25, Player.Find<Stock>().food);
        Assert.Equal(0, Player.Count<Worker>() + Player.Count<Scout>() + Player.Count<Guardian>());
    }
}
