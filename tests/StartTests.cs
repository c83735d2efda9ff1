/*
 * Covers the main menu and the first minutes of a new game. New Game wipes the save and shows the
 * loading bar, Close ends the program, and About prints the community page address. Further tests
 * check the opening advice and counters, food spawning within the tilemap and its limit, more food
 * in the rain, the rain and lightning timing, game speed and the message animation. Each test
 * begins with Host.Start or Player.NewGame.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests
{
    [Fact]
    public void NewGameWipesTheSaveShowsTheLoadingBarAndLoadsTheGame()
    {
        Host.Start();
        PlayerPrefs.SetString("json", "{}");
        PlayerPrefs.Save();
        // Screen is taken within the same batch as the press, before any frame runs, and shows the
        // loading bar full.
        var screen = Player.Run("press MainMenu NewGame", "screen");
        Assert.False(PlayerPrefs.HasKey("json"));
        Assert.Contains("image LoadingScreen/BarHandler/Progress: fill 1.00", screen);
        Assert.Contains("shown: LoadingScreen", screen);
        // One more frame finishes loading scene 1.
        Assert.Contains("scene 1", Player.Run("wait 0.02", "screen"));
        Assert.True(Player.Find<MainSession>().isNewGame);
    }

    [Fact]
    public void CloseEndsTheProgram()
    {
        Host.Start();
        // CloseGame ends the game, so Execute returns false.
        Assert.False(Host.Execute("press MainMenu CloseGame"));
    }

    [Fact]
    public void AboutOpensTheCommunityPage()
    {
        Host.Start();
        Assert.Contains("https://community.example/groups/game-community/", Player.Run("press MainMenu About"));
    }

    [Fact]
    public void GameStartsWithTheAdviceTheCountsAndFoodThatKeepsComing()
    {
        // The advice is printed at once but reaches the Message text only between 4.9 and 5.1 s.
        Assert.Contains("We recommend create Scout first", Player.NewGame());
        Player.Run("wait 5.1");
        Assert.Equal("We recommend create Scout first", Player.Text("Message"));
        Assert.Equal("25", Player.Text("FoodCount"));
        Assert.Equal("0", Player.Text("AntCount"));
        var tilemap = Player.Find<MainSession>().tilemap;
        Player.Run("wait 200");
        var food = Object.FindObjectsOfType<Food>();
        Assert.True(food.Length >= 8);
        // All food stays inside the tilemap's bounds.
        Assert.All(food, f => Assert.InRange(f.transform.position.x, tilemap.origin.x, tilemap.origin.x + tilemap.size.x));
        Assert.All(food, f => Assert.InRange(f.transform.position.y, tilemap.origin.y, tilemap.origin.y + tilemap.size.y));
        // Tops the food up to 81 pieces along y = 20; afterwards at most 3 more may spawn in 240
        // s.
        for (int i = food.Length; i <= 80; i++) Colony.DropFood(new Vector3(i - 40, 20));
        Player.Run("wait 240");
        Assert.InRange(Player.Count<Food>() - 81, 0, 3);
    }

    [Fact]
    public void FoodComesMoreOftenInTheRain()
    {
        Player.NewGame();
        Player.Run("wait 24");
        int before = Player.Count<Food>();
        Player.Run("wait 14");
        Assert.True(Player.Find<WeatherController>().isRainig);
        // The rain has begun by 38 s, and at least 3 pieces of food appear during those 14 s.
        Assert.True(Player.Count<Food>() - before >= 3);
        Player.Run("wait 162");
        Assert.False(Player.Find<WeatherController>().isRainig);
        before = Player.Count<Food>();
        Player.Run("wait 14");
        // At 200 s it is dry, and the same 14 s bring at most 2.
        Assert.True(Player.Count<Food>() - before <= 2);
    }

    [Fact]
    public void RainComesWithLightningAndGoes()
    {
        Player.NewGame();
        var weather = Player.Find<WeatherController>();
        var particles = weather.particle.GetComponent<ParticleSystem>();
        Player.Run("wait 1.9");
        Assert.False(weather.isRainig);
        bool lightning = false;
        // Runs frame by frame until the rain has ended, at least 10 frames and at most 3500.
        for (int frame = 0; frame < 3500 && (weather.isRainig || frame < 10); frame++)
        {
            Player.Run("wait 0.02");
            lightning |= weather.weatherCurtain.color.r > 0.2f;
            // By frame 300 it is raining, particles play and the curtain is darker than 0.39
            // alpha.
            if (frame == 300) Assert.True(weather.isRainig && particles.isPlaying && weather.weatherCurtain.color.a > 0.39f);
        }
        Assert.True(lightning);
        Assert.False(weather.isRainig || particles.isPlaying);
        // The rain ends between 38 and 68.1 s of game time.
        Assert.InRange(Time.time, 2 + 4 + 30 + 2, 2 + 4 + 60 + 2 + 0.1f);
        Player.Run("wait 2");
        Assert.Equal(0f, weather.weatherCurtain.color.a, 2);
    }

    [Fact]
    public void GameSpeedScalesGameTimeButNotMessages()
    {
        Player.NewGame();
        // At speed 0, game time stops, so 6 s bring no rain, but the advice still shows.
        Player.Run("press GameLogic TimeScaler 0", "wait 6");
        Assert.False(Player.Find<WeatherController>().isRainig);
        Assert.Equal("We recommend create Scout first", Player.Text("Message"));
        // At speed 2, 1.1 s of waiting is enough for the rain to begin.
        Player.Run("press GameLogic TimeScaler 2", "wait 1.1");
        Assert.True(Player.Find<WeatherController>().isRainig);
    }

    [Fact]
    public void MessageShowsWithItsAnimationThenGoes()
    {
        Player.NewGame();
        Player.Run("wait 4.9");
        Assert.NotEqual("We recommend create Scout first", Player.Text("Message"));
        Player.Run("wait 0.2");
        // At 5.1 s the message animation's play flag is set.
        Assert.True(GameObject.Find("Message").GetComponent<Animator>().GetBool("play"));
        Player.Run("wait 4.5");
        Assert.True(Player.Shown("MessageKeeper"));
        Player.Run("wait 0.4");
        // The message panel is still shown at 9.6 s and gone by 10.0 s.
        Assert.False(Player.Shown("MessageKeeper"));
    }
}
