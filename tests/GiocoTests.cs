/*
 * xUnit tests drive a Game1 one frame at a time and check what it does. Frame pushes the held keys
 * into MonoGame's Keyboard by reflection and then calls RunOneFrame. Campo reads the game's
 * private fields by name, and the tests read or overwrite position, direction, speed, lives and
 * alive state on the objects it returns. The constructor runs one frame before any test, and the
 * fields are read right after it. The Exiting handler sets uscito, which the end-of-game tests
 * check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Dragonball;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

// Keyboard state is global in MonoGame, so the games run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GiocoTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new class instance for each test, so every test gets its own game, and
    /// Dispose releases it.
    /// </summary>
    readonly Game1 gioco = new Game1();
    bool uscito;

    public GiocoTests()
    {
        // One Update a frame, whatever the time between frames.
        gioco.IsFixedTimeStep = false;
        gioco.Exiting += (s, e) => uscito = true;
        Frame();
    }

    public void Dispose() => gioco.Dispose();

    // SetKeys is what MonoGame's SDL loop calls with the keys held down.
    void Frame(params Keys[] tasti)
    {
        // SetKeys is static, so the target is null. An empty array leaves every key released for
        // that frame.
        typeof(Keyboard).GetMethod("SetKeys", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { new List<Keys>(tasti) });
        gioco.RunOneFrame();
    }

    /// <summary>
    /// A misspelt name makes GetField return null, and the call then throws.
    /// </summary>
    T Campo<T>(string nome) => (T)typeof(Game1).GetField(nome, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(gioco);

    /// <summary>
    /// Enemies come in the order cell, freezer, majinbuu, fifteen in all. The array is new on each
    /// call, but its elements are the game's own objects, so writes to them reach the game.
    /// </summary>
    Oggetto[] Nemici => Campo<Oggetto[]>("cell").Concat(Campo<Oggetto[]>("freezer")).Concat(Campo<Oggetto[]>("majinbuu")).ToArray();

    void Parcheggia()
    {
        foreach (var nemico in Nemici)
        {
            // With speed 0 they stay at this spot, away from Goku's start at (100, 100).
            nemico.posizione = new Vector2(1300, 1000);
            nemico.velocità = 0;
        }
    }

    [Fact]
    public void AvvioGokuInAltoEQuindiciNemici()
    {
        Assert.Equal(new Vector2(100, 100), Campo<Oggetto>("goku").posizione);
        foreach (var (campo, texture) in new[] { ("cell", "Cell"), ("freezer", "Freezer"), ("majinbuu", "MajinBuu") })
            Assert.All(Campo<Oggetto[]>(campo), nemico => Assert.Equal(texture, nemico.texture.Name));
        Assert.All(Nemici, nemico =>
        {
            Assert.True(nemico.vivo);
            Assert.InRange(nemico.posizione.X, 0, 1400);
            Assert.InRange(nemico.posizione.Y, 0, 1050);
            Assert.InRange(nemico.velocità, 7, 11);
            // Speeds are whole numbers from 7 to 11.
            Assert.Equal(Math.Floor(nemico.velocità), nemico.velocità);
        });
    }

    [Fact]
    public void VoloAcceleraGiraFrenaERientraDalBordoOpposto()
    {
        var goku = Campo<Oggetto>("goku");
        Frame(Keys.Up);
        Frame(Keys.Up);
        Assert.True(goku.velocità > 0);
        Assert.True(goku.posizione.X > 100);
        Assert.Equal(100, goku.posizione.Y);

        float direzione = goku.direzione;
        Frame(Keys.Left);
        Assert.True(goku.direzione < direzione);
        direzione = goku.direzione;
        Frame(Keys.Right);
        Assert.True(goku.direzione > direzione);

        goku.velocità = 0;
        Frame(Keys.Down);
        Assert.True(goku.velocità < 0);

        goku.velocità = 0;
        // X at -5 is below 0, so it wraps to 1400. Y at 1060 is above 1050, so it wraps to 0.
        goku.posizione = new Vector2(-5, 1060);
        Frame();
        Assert.Equal(new Vector2(1400, 0), goku.posizione);
    }

    [Fact]
    public void SparoUnaSferaAllaVoltaRitirataFuoriSchermo()
    {
        Parcheggia();
        var goku = Campo<Oggetto>("goku");
        var sfera = Campo<Oggetto>("sfera");
        goku.direzione = 1;
        Frame(Keys.Space);
        Assert.True(sfera.vivo);
        Assert.Equal(goku.direzione, sfera.direzione);
        // The ball spawns at 12.5 and gains 0.01 in its first frame, so it moves 12.51 along its
        // direction from Goku's position.
        Assert.Equal(100 + Math.Cos(1) * 12.51, sfera.posizione.X, 0.001);
        Assert.Equal(100 + Math.Sin(1) * 12.51, sfera.posizione.Y, 0.001);

        // A second ball would start again from Goku at 12.5; this one keeps speeding up.
        Frame();
        Frame(Keys.Space);
        Assert.True(sfera.vivo);
        // Two more frames of 0.01 each take 12.51 to 12.53.
        Assert.Equal(12.53, sfera.velocità, 0.001);

        // One step at direction 0 carries it past X 1400. It is then removed instead of wrapping,
        // and holding Space on the next frame does not relaunch it.
        sfera.posizione = new Vector2(1399, 500);
        sfera.direzione = 0;
        Frame(Keys.Space);
        Assert.False(sfera.vivo);
        Frame(Keys.Space);
        Assert.False(sfera.vivo);
    }

    [Fact]
    public void NemiciTengonoRottaEVelocitàERientranoDalBordoOpposto()
    {
        var nemici = Nemici;
        foreach (var nemico in nemici)
            nemico.posizione = new Vector2(700, 500);
        var prima = nemici.Select(nemico => (nemico.direzione, nemico.velocità)).ToArray();
        Frame();
        for (int x = 0; x < 15; x++)
        {
            var (direzione, velocità) = prima[x];
            Assert.Equal((direzione, velocità), (nemici[x].direzione, nemici[x].velocità));
            // In one frame an enemy moves by cos and sin of its direction times its speed.
            Assert.Equal(700 + Math.Cos(direzione) * velocità, nemici[x].posizione.X, 0.001);
            Assert.Equal(500 + Math.Sin(direzione) * velocità, nemici[x].posizione.Y, 0.001);
        }

        foreach (var nemico in nemici)
        {
            // A speed of 10 at 45 degrees adds about 7.07 on each axis. That crosses both edges at
            // once, so the enemy lands on (0, 0).
            nemico.posizione = new Vector2(1399, 1049);
            nemico.direzione = MathHelper.PiOver4;
            nemico.velocità = 10;
        }
        Frame();
        Assert.All(nemici, nemico => Assert.Equal(Vector2.Zero, nemico.posizione));
    }

    [Fact]
    public void FineQuandoNessunNemicoÈVivo()
    {
        // Only the first cell stays alive, so the game must not exit yet.
        foreach (var nemico in Nemici.Skip(1))
            nemico.vivo = false;
        Frame();
        Assert.False(uscito);
        Nemici[0].vivo = false;
        Frame();
        Assert.True(uscito);
    }

    [Fact]
    public void FineConEsc()
    {
        Frame(Keys.Escape);
        Assert.True(uscito);
    }

    [Fact]
    public void ColpoTogliUnaVitaPoiAbbatte()
    {
        Parcheggia();
        var sfera = Campo<Oggetto>("sfera");
        void Colpisci(Oggetto nemico)
        {
            // With the ball on the enemy and not moving, the next frame counts a hit and removes
            // the ball.
            sfera.posizione = nemico.posizione;
            sfera.velocità = 0;
            sfera.vivo = true;
            Frame();
            Assert.False(sfera.vivo);
        }
        foreach (var campo in new[] { "cell", "freezer", "majinbuu" })
        {
            var nemico = Campo<Oggetto[]>(campo)[3];
            nemico.posizione = new Vector2(700, 500);
            Colpisci(nemico);
            Assert.True(nemico.vivo);
            // The first hit leaves one life, and the second kills the enemy.
            Assert.Equal(1, nemico.vite);
            Colpisci(nemico);
            Assert.False(nemico.vivo);
        }
    }
}
