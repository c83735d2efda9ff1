/*
 * Checks enemies and fights by placing enemies where the game's spawners would. Guardians patrol
 * and fight, dead spiders lie still and then vanish, workers die of bites, and spiders wander and
 * hide in the rain. Strong spiders and crabs appear at set ant counts, crabs raid the stock, and
 * the zone alerts guardians. Enemies.LetOut creates the enemies, and Enemies.Bar finds the health
 * bar that follows a creature. HatchGuardian and DiesAndLiesStill are shared by several tests.
 * Health limits come from the bars: a full spider is 66, a worker 34, and a guardian 113.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class EnemyTests
{
    /// <summary>
    /// Starts a new game and orders a Gold ant, which hatches as a guardian. It waits up to 90 s
    /// for the guardian to come above ground.
    /// </summary>
    static Guardian HatchGuardian()
    {
        Player.NewGame();
        Player.Run("press Shop createWorker Gold");
        Assert.True(Colony.WaitUntil(() => Player.Count<Guardian>() == 1 && !Player.Find<Guardian>().isUnderGround, 90));
        return Player.Find<Guardian>();
    }

    [Fact]
    public void GuardianPatrolsAndFightsAnEnemyItMeetsUntilItDies()
    {
        var guardian = HatchGuardian();
        var anthill = Player.Find<Anthill>().transform.position;
        // For 20 one-second steps, the patrolling guardian must stay within 25 units of the
        // anthill.
        for (int i = 0; i < 20; i++)
        {
            Player.Run("wait 1");
            Assert.True(Vector3.Distance(guardian.transform.position, anthill) < 25);
        }
        var spider = Enemies.LetOut<Spider>(guardian.transform.position + new Vector3(2.5f, 0));
        // The test waits until the spider is hurt but still alive, meaning a fight has started.
        Assert.True(Colony.WaitUntil(() => spider.health is > 0 and < 66, 10));
        Assert.True(Enemies.Bar(guardian).gameObject.activeInHierarchy);
        Assert.True(Enemies.Bar(spider).gameObject.activeInHierarchy);
        // The bar fill is health over 66, compared to 3 decimals; for example, health 33 gives
        // 0.5.
        Assert.Equal(spider.health / 66f, Enemies.Bar(spider).GetComponent<UnityEngine.UI.Image>().fillAmount, 3);
        // Both fighters are expected to stand between 0.9 and 2.1 units apart.
        Assert.InRange(Vector3.Distance(guardian.transform.position, spider.transform.position), 0.9f, 2.1f);
        DiesAndLiesStill(spider, guardian);
        Assert.True(guardian.health < 113 && Enemies.Bar(guardian).GetComponent<UnityEngine.UI.Image>().fillAmount < 1);
        // The spider died at least 4.5 s earlier, so after this wait more than 5 s have passed and
        // it must be gone.
        Player.Run("wait 0.6");
        Assert.True(spider == null);
    }

    [Fact]
    public void StrongSpiderDiesOnceAndLiesStill()
    {
        var guardian = HatchGuardian();
        // The strong spider comes from the enemy base whose spawnId is 1.
        DiesAndLiesStill(Enemies.LetOut<StrongSpider>(guardian.transform.position + new Vector3(2.5f, 0), 1), guardian);
    }

    // Once dead, the spider neither walks nor bites until it is taken away 5 s later.
    static void DiesAndLiesStill(BasicEnemy spider, Guardian guardian)
    {
        var animator = spider.GetComponent<Animator>();
        // The test waits up to 40 s for the death animation flag.
        Assert.True(Colony.WaitUntil(() => animator.GetBool("isDead"), 40));
        var at = spider.transform.position;
        int health = guardian.health;
        Player.Run("wait 4.5");
        Assert.True(spider != null && animator.GetBool("isDead"));
        Assert.Equal(at, spider.transform.position);
        // Over 4.5 s the body must not move, and the guardian must take no further damage.
        Assert.Equal(health, guardian.health);
    }

    [Fact]
    public void WorkerAttacksASpiderItMeetsAndDiesOfItsBites()
    {
        Player.NewGame();
        Player.Run("press Shop createWorker Black");
        // The test also waits for dry weather, because spiders hide in the rain.
        Assert.True(Colony.WaitUntil(() => Player.Count<Worker>() == 1 && !Player.Find<Worker>().isUnderGround && !Player.Find<WeatherController>().isRainig, 90));
        var worker = Player.Find<Worker>();
        var spider = Enemies.LetOut<Spider>(worker.transform.position + new Vector3(2.5f, 0));
        // A worker's full health is 34, so this waits for the first bite.
        Assert.True(Colony.WaitUntil(() => worker.health is > 0 and < 34, 10));
        Assert.Equal(worker.health / 34f, Enemies.Bar(worker).GetComponent<UnityEngine.UI.Image>().fillAmount, 3);
        Assert.True(spider.health < 66);
        // Once the worker is destroyed, its health bar must be gone and the spider must still be
        // alive.
        Assert.True(Colony.WaitUntil(() => worker == null, 30));
        Assert.Equal("0", Player.Text("AntCount"));
        Assert.True(Enemies.Bar(worker) == null);
        Assert.True(spider.health > 0);
    }

    [Fact]
    public void SpiderLeavesItsBaseWandersAndHidesFromTheRain()
    {
        Player.NewGame();
        Player.Run("press Shop createWorker Black");
        Assert.True(Colony.WaitUntil(() => Player.Count<Spider>() > 0, 200));
        var spider = Player.Find<Spider>();
        // The spider's home is its grandparent's position. Flat ignores z, so only x and y
        // distance counts.
        var home = spider.transform.parent.parent.position;
        Assert.True(Player.Flat(spider.transform.position, home) < 1);
        var weather = Player.Find<WeatherController>();
        var moved = 0f;
        // Each game second, the spider must stay within 24 of home; the time check fails the test
        // if no rain comes by 1200 s.
        while (!weather.isRainig)
        {
            var at = spider.transform.position;
            Player.Run("wait 1");
            moved += Vector3.Distance(at, spider.transform.position);
            Assert.True(Player.Flat(spider.transform.position, home) < 24);
            Assert.True(Time.time < 1200);
        }
        // Across the dry spell, the spider must have walked more than 20 units in total.
        Assert.True(moved > 20);
        Assert.True(Colony.WaitUntil(() => spider.isHiding, 30));
        Assert.True(Player.Flat(spider.transform.position, home) < 1.5f, $"{spider.transform.position} {home} {spider.transform.parent.position}");
        // A hiding spider is back within 1.5 of home, with its collider and renderer both off.
        Assert.False(spider.GetComponent<CircleCollider2D>().enabled || spider.GetComponent<SpriteRenderer>().enabled);
        Assert.True(Colony.WaitUntil(() => !weather.isRainig, 80));
        Player.Run("wait 0.1");
        // 0.1 s after the rain stops, the spider comes out and its collider is on again.
        Assert.True(!spider.isHiding && spider.GetComponent<CircleCollider2D>().enabled);
    }

    [Fact]
    public void StrongSpidersComeFromAHundredAntsAndNoneComeInTheRain()
    {
        Player.NewGame();
        var session = Player.Find<MainSession>();
        // One hundred ants are added directly, without hatching.
        for (int i = 0; i < 100; i++) session.AddAnt();
        var weather = Player.Find<WeatherController>();
        Assert.True(Colony.WaitUntil(() => Player.Count<StrongSpider>() > 0, 200));
        Assert.Equal(0, Player.Count<Spider>());
        // The strong spider must come after 38 s and while dry. In RainComesWithLightningAndGoes,
        // the first rain ends no earlier than 38 s.
        Assert.True(Time.time > 38 && !weather.isRainig);
    }

    [Fact]
    public void CrabRaidsTheStockFightsAndLeavesMeat()
    {
        Player.NewGame();
        // Thirty extra food lets the three guardians and two workers hatch within 400 s.
        Player.Find<Stock>().PutFood(30);
        Player.Run("press Shop createWorker Gold", "press Shop createWorker Gold", "press Shop createWorker Gold", "press Shop createWorker Black", "press Shop createWorker Black");
        Assert.True(Colony.WaitUntil(() => Player.Count<Guardian>() == 3 && Player.Count<Worker>() == 2, 400));
        Player.Run("press Shop createWorker Black", "press Shop createWorker Black", "press Shop createWorker Black");
        var crab = Enemies.LetOut<Crab>(new Vector3(40, 0, -4));
        var anthill = Player.Find<Anthill>().GetComponent<SpriteRenderer>();
        // The raid is detected by the anthill sprite's green channel dropping to 0.
        Assert.True(Colony.WaitUntil(() => anthill.color.g == 0, 60), $"{crab.transform.position}");
        int stock = Player.Find<Stock>().food;
        Player.Run("wait 1");
        Assert.True(Player.Find<Stock>().food < stock);
        Assert.Contains(Object.FindObjectsOfType<TextMesh>(), t => t.text == "1");
        // Even after the theft, the stock must still hold at least 4 food per pending order.
        Assert.True(Player.Find<Shop>().orderList.Count * 4 <= Player.Find<Stock>().food);
        Assert.True(Colony.WaitUntil(() => crab == null, 120), $"{crab.transform.position} {crab.health} {Host.Screen()}");
        // Single demands exactly one piece of crab meat left after the crab dies.
        var meat = Object.FindObjectsOfType<Food>().Single(f => f.GetTypeOfFood() == "Crab_part");
        Assert.True(Colony.WaitUntil(() => Object.FindObjectsOfType<Worker>().Any(w => w.GetFoodInfo() == "Crab_part"), 600));
    }

    [Fact]
    public void CrabsComeFromTwentySixAnts()
    {
        Player.NewGame();
        var session = Player.Find<MainSession>();
        // After 25 ants and 500 s of play, no crab has come. The 26th ant must bring one within
        // 1000 s, with x between 60 and 66.
        for (int i = 0; i < 25; i++) session.AddAnt();
        Player.Run("wait 500");
        Assert.Equal(0, Player.Count<Crab>());
        session.AddAnt();
        Assert.True(Colony.WaitUntil(() => Player.Count<Crab>() > 0, 1000));
        Assert.InRange(Player.Find<Crab>().transform.position.x, 60, 66);
    }

    [Fact]
    public void ZoneTellsTheGuardiansOfAnEnemyOnly()
    {
        HatchGuardian();
        Colony.DropFood(new Vector3(8, 0));
        Enemies.LetOut<Spider>(new Vector3(-20, -8));
        // Food near the guardian triggers no "Got it", and neither does a spider far off; a spider
        // at (8, 8) does.
        Assert.DoesNotContain("Got it", Player.Run("wait 0.1"));
        Enemies.LetOut<Spider>(new Vector3(8, 8));
        Assert.Contains("Got it", Player.Run("wait 0.1"));
    }
}
