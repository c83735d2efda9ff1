/*
 * Plays the colony side of the game through Host commands and checks what the shop, the queen,
 * workers, scouts and underground workers do. Each test starts with Player.NewGame, so it begins
 * from a fresh game with a fixed random seed. It then advances game time with wait commands or
 * Colony.WaitUntil, whose limits are in game seconds. The tests read state both from the game
 * objects' fields and from the texts shown on screen.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ColonyTests
{
    /// <summary>
    /// Reads one ant type's order count from the shop panel through a fixed child path under
    /// Shop.ShopUI.
    /// </summary>
    static string ShopCount(string type) =>
        GameObject.Find("Shop").GetComponent<Shop>().ShopUI.transform.Find("Grid/GameObject/" + type + "/Status/Count").GetComponent<UnityEngine.UI.Text>().text;

    [Fact]
    public void ShopTakesOrdersTheStockCoversAndShowsAntInfo()
    {
        Player.NewGame();
        var camera = Camera.main.transform.position;
        // A drag made while the shop is open must leave the camera where it was.
        Player.Run("click Shop", "drag 200 100");
        Assert.True(Player.Shown("ShopUI") && Player.Shown("Curtain"));
        Assert.Equal(camera, Camera.main.transform.position);
        // Two Gold orders are sent, but the check below expects 1 Gold. By the test's name, only
        // orders the stock covers are taken.
        Player.Run("press Shop createWorker Black", "press Shop createWorker Red", "press Shop createWorker Gold", "press Shop createWorker Gold");
        Assert.Equal(new[] { "1", "1", "1" }, new[] { ShopCount("Black"), ShopCount("Red"), ShopCount("Gold") });
        // Removing Red twice stops at 0 rather than going below it.
        Player.Run("press Shop removeAnt Red", "press Shop removeAnt Red");
        Assert.Equal(new[] { "1", "0", "1" }, new[] { ShopCount("Black"), ShopCount("Red"), ShopCount("Gold") });
        Player.Run("wait 5");
        // GameObject.Find returns an active BarFiller; after 5 s its fill is expected to have
        // reached at least 0.2.
        Assert.InRange(GameObject.Find("BarFiller").GetComponent<UnityEngine.UI.Image>().fillAmount, 0.2f, 1f);
        Player.Run("press Shop removeAnt Black", "wait 10");
        // After Black is removed, the Gold order's own bar must be filling within 10 s.
        Assert.InRange(Player.Find<Shop>().ShopUI.transform.Find("Grid/GameObject/Gold/Status/BarFiller").GetComponent<UnityEngine.UI.Image>().fillAmount, 0.1f, 1f);
        Player.Run("press Shop ShowTextInfo loader");
        // The info text is expected to use "\r\n" line breaks.
        Assert.StartsWith("Loader\r\n- Can carry more items", Player.Text("Info"));
        // Escape closes the shop, its curtain and the info panel without opening the pause menu.
        Player.Run("key Escape");
        Assert.False(Player.Shown("ShopUI") || Player.Shown("Curtain") || Player.Shown("AntInfo") || Player.Shown("MenuKeeper"));
    }

    [Fact]
    public void QueenHatchesAnAntOnceTheUndergroundWorkerBroughtEnoughFood()
    {
        Player.NewGame();
        var shop = Player.Find<Shop>();
        Player.Run("press Shop createWorker Black", "press Shop createWorker Red");
        Player.Run("wait 5");
        // After 5 s, one unit has moved from the stock (25 shown at start, now 24) to the queen's
        // current food.
        Assert.Equal(1, shop.currentFood);
        Assert.Equal("24", Player.Text("FoodCount"));
        Assert.True(Colony.WaitUntil(() => Player.Count<Worker>() == 1, 30));
        Assert.True(Vector3.Distance(Player.Find<Worker>().transform.position, shop.transform.position) < 2.5f);
        Assert.Equal("1", Player.Text("AntCount"));
        // By the time the Black ant hatches, the shown stock is 21. The queen's counter is back at
        // 0, and requiredFood is 6 for the next ant.
        Assert.Equal("21", Player.Text("FoodCount"));
        Assert.Equal(6, shop.requiredFood);
        Assert.Equal(0, shop.currentFood);
        Assert.True(Colony.WaitUntil(() => Player.Count<Scout>() == 1, 60));
        Assert.Equal("2", Player.Text("AntCount"));
    }

    [Fact]
    public void WorkerFindsFoodNearTheAnthillAndStoresIt()
    {
        Player.NewGame();
        Player.Run("press Shop createWorker Black");
        Assert.True(Colony.WaitUntil(() => Player.Count<Worker>() == 1, 40));
        var worker = Player.Find<Worker>();
        // The test waits until the new worker is above ground before dropping food one unit to its
        // right.
        Assert.True(Colony.WaitUntil(() => !worker.isUnderGround, 20));
        Assert.Equal(Scenes.Surface, worker.gameObject.layer);
        var food = Colony.DropFood(worker.transform.position + new Vector3(1, 0));
        // When the shown stock reads 24, the worker must already be aiming at the dropped food.
        // The later 27 marks food stored.
        Assert.True(Colony.WaitUntil(() => Player.Text("FoodCount") == "24", 60));
        Assert.Equal(food.transform.position, worker.foodCoordinates);
        Assert.True(Colony.WaitUntil(() => Player.Text("FoodCount") == "27", 60));
    }

    [Fact]
    public void ScoutBringsAPieceOfFarFoodAndTellsTheWorkers()
    {
        Player.NewGame();
        // Red hatches a scout and Black hatches workers; the test waits up to 200 s for all three
        // workers.
        Player.Run("press Shop createWorker Red", "press Shop createWorker Black", "press Shop createWorker Black", "press Shop createWorker Black");
        Assert.True(Colony.WaitUntil(() => Player.Count<Worker>() == 3, 200));
        var scout = Player.Find<Scout>();
        var anthill = Player.Find<Anthill>().transform.position;
        var stock = Player.Find<Stock>();
        Assert.True(Colony.WaitUntil(() => !scout.isUnderGround && Vector3.Distance(scout.transform.position, anthill) < 12, 60));
        var near = Colony.DropFood(scout.transform.position);
        Player.Run("wait 0.1");
        // Food dropped within 12 units of the anthill must not become the scout's target.
        Assert.NotEqual(near.transform.position, scout.foodCoordinates);
        bool told = false;
        for (int trip = 0; trip < 12 && !told; trip++)
        {
            Assert.True(Colony.WaitUntil(() => !scout.isUnderGround && Vector3.Distance(scout.transform.position, anthill) > 16, 120));
            Colony.DropFood(scout.transform.position);
            Player.Run("wait 0.1");
            var food = scout.foodCoordinates;
            // A trip whose recorded food lies within 15 of the anthill is skipped; only far food
            // is expected to be passed on.
            if (Vector3.Distance(food, anthill) < 15) continue;
            int stored = stock.food;
            // Told latches told when any worker holds the scout's food coordinates and always
            // returns false. WaitUntil therefore keeps waiting on the other condition, and the
            // non-short-circuit | makes Told run on every poll.
            bool Told() => (told |= Object.FindObjectsOfType<Worker>().Any(w => w.foodCoordinates == food)) && false;
            Assert.True(Colony.WaitUntil(() => Told() | scout.isUnderGround, 60));
            Assert.True(Colony.WaitUntil(() => Told() | stock.food > stored, 60));
        }
        Assert.True(told);
    }

    [Fact]
    public void MoreAntsBringMoreUndergroundWorkers()
    {
        Player.NewGame();
        var session = Player.Find<MainSession>();
        // This loop calls AddAnt 23 times, leaving one underground worker. The next call is the
        // 24th ant, which brings the second.
        for (int hatched = 1; hatched < 24; hatched++) session.AddAnt();
        Assert.Equal(1, Player.Count<UnderGroundWorker>());
        session.AddAnt();
        Player.Run("wait 0.1");
        Assert.Equal("You got second worker!", Player.Text("Message"));
        Assert.Equal(2, Player.Count<UnderGroundWorker>());
        // This loop adds 58 more ants, 82 in all, so the call below is the 83rd ant and brings the
        // third underground worker.
        for (int hatched = 25; hatched < 83; hatched++) session.AddAnt();
        Assert.Equal(2, Player.Count<UnderGroundWorker>());
        session.AddAnt();
        Player.Run("wait 0.1");
        Assert.Equal("You got third worker!", Player.Text("Message"));
        Assert.Equal(3, Player.Count<UnderGroundWorker>());
    }
}
