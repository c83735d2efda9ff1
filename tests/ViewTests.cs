/*
 * Tests that drive a fresh game through Player commands and check the results: camera drag, zoom
 * and clamping on the surface, and entering and leaving the anthill; the minimap switch and
 * minimap panning; and localized text lookup by key.
 */
using UnityEngine;
using Xunit;

public class ViewTests
{
    static Camera Main => Camera.main;

    [Fact]
    public void CameraDragsAndZoomsWithinTheSurfaceAndShowsTheUnderground()
    {
        Player.NewGame();
        Player.Run("drag 100 -40");
        // The camera is expected to move opposite to the drag direction.
        Assert.Equal(new Vector3(-2.5f, 1f, -10), Main.transform.position);
        Player.Run("pinch 40");
        Assert.Equal(8f, Main.orthographicSize, 3);
        Player.Run("pinch 1000");
        // Zoom is clamped: a large pinch stops at size 6, a large negative pinch at 15.
        Assert.Equal(6f, Main.orthographicSize);
        Player.Run("pinch -1000");
        Assert.Equal(15f, Main.orthographicSize);
        Player.Run("drag -100000 -100000");
        var tilemap = Player.Find<MainSession>().tilemap;
        float right = tilemap.origin.x + tilemap.size.x, top = tilemap.origin.y + tilemap.size.y;
        // Orthographic size is half the view height, so half the width at size 15 is 15 * 1280 /
        // 720; the camera stops where its right edge meets the tilemap's right edge.
        Assert.Equal(right - 15f * 1280 / 720, Main.transform.position.x, 3);
        // Vertically the camera can go 2 units past the tilemap's top edge.
        Assert.Equal(top - 15f + 2, Main.transform.position.y, 3);
        var surface = Main.transform.position;

        // Underground, the size stays 8 even after a pinch, and layer 10 is hidden from the
        // camera.
        Player.Run("click Anthill", "pinch 500", "screen");
        Assert.Equal(new Vector3(4, 8, 2), Main.transform.position);
        Assert.Equal(8f, Main.orthographicSize);
        Assert.Equal(0, Main.cullingMask & (1 << 10));
        Player.Run("click AnthillExit");
        // Leaving the anthill restores the surface position and zoom, and a mask of -1 shows every
        // layer again.
        Assert.Equal(surface, Main.transform.position);
        Assert.Equal(15f, Main.orthographicSize);
        Assert.Equal(-1, Main.cullingMask);
    }

    [Fact]
    public void MinimapGoesOffAndOnPansAndStaysInsideTheSurface()
    {
        Player.NewGame();
        Player.Run("press GameLogic MinimapSwitcher false");
        Assert.False(Player.Shown("MiniCamera") || Player.Shown("MiniMap"));
        Player.Run("press GameLogic MinimapSwitcher true", "wait 0.1");
        Assert.True(Player.Shown("MiniCamera") && Player.Shown("MiniMap"));
        var mini = GameObject.Find("MiniCamera").transform.position;
        Player.Run("drag 20 -10");
        // The minimap camera moves one unit per ten pixels, opposite to the drag.
        Assert.Equal(mini + new Vector3(-2, 1), GameObject.Find("MiniCamera").transform.position);
        Player.Run("drag -100000 -100000");
        mini = GameObject.Find("MiniCamera").transform.position;
        var tilemap = Player.Find<MainSession>().tilemap;
        Assert.InRange(mini.x, tilemap.origin.x, tilemap.origin.x + tilemap.size.x);
        Assert.InRange(mini.y, tilemap.origin.y, tilemap.origin.y + tilemap.size.y);
    }

    [Fact]
    public void LocalizedTextShowsTheTextOfItsKeyAndNothingForAnUnknownKey()
    {
        Player.NewGame();
        Player.Run("press LocalizedText LoadLanguage");
        Assert.StartsWith("Scout\r\n- Looking for food", Player.Text("LocalizedText"));
        // Setting the key directly and reloading shows that an unknown key yields empty text.
        Player.Find<LocalizedText>().key = "nothing";
        Player.Run("press LocalizedText LoadLanguage");
        Assert.Equal("", Player.Text("LocalizedText"));
    }
}
