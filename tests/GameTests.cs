/*
 * Runs the game's first frame and checks how the player's pistol and the enemies behave in levels
 * built from the shared level file. The StartedGame fixture is built once by xUnit and handed to
 * every test in GameTests, so its game, player and three enemies, along with their camera,
 * positions and health, carry over from one test to the next. Tests move the shared player's
 * camera before acting, and they build a fresh World whenever they need clean enemy state.
 */
using System;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Alvorix
{
    // MonoGame makes GL calls only on the thread that made the game, so all of them are made here.
    public class StartedGame
    {
        public Game1 Game = new Game1();
        public Player Player;
        public Enemy[] Enemies;

        public StartedGame()
        {
            // Running one frame sets the game up, so GraphicsDevice and Content exist before the
            // Initialize calls below use them.
            Game.RunOneFrame();
            // The player gets its own World read from the level file, separate from the world the
            // game builds.
            Player = new Player("Tester", new World(WorldTests.LevelFile), new Camera(Game, Vector3.Zero));
            Player.Initialize(Game.GraphicsDevice, Game.Content);
            // The positions are picked so that, seen from (2,2), one enemy is in open line of
            // sight, one is past the wall at x = 8 and one is off the row entirely.
            Enemies = new Enemy[] { new Fensabex(new Vector2(6, 2)), new Melsarel(new Vector2(9, 2)), new Pelvonix(new Vector2(2, 13)) };
            foreach (var enemy in Enemies)
                enemy.Initialize(Game.GraphicsDevice, Game.Content);
        }
    }

    public class GameTests : IClassFixture<StartedGame>
    {
        readonly StartedGame started;

        public GameTests(StartedGame started)
        {
            this.started = started;
        }

        [Fact]
        public void FirstFrameBuildsTheLevelPlayerAndEnemies()
        {
            // The game's world is private, so it is read by field name, and renaming that field
            // breaks this test.
            var world = (World)typeof(Game1).GetField("world", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(started.Game);

            // The 2D start maps to camera X and Z, as the helper below also does.
            Assert.Equal(0.5f, started.Game.Camera.Position.X);
            Assert.Equal(0.5f, started.Game.Camera.Position.Z);
            Assert.True(world.Enemies.Count >= 22);
            Assert.All(world.Enemies, e => Assert.NotNull(e.Skin));
        }

        /// <summary>
        /// Each shot goes into a new World holding one plain Enemy, which starts at 100 health,
        /// while the shared player is placed at from, at height 0.5, facing +X.
        /// </summary>
        int HealthAfterShot(Vector2 from, Vector2 enemyAt)
        {
            var world = new World(WorldTests.LevelFile);
            var enemy = new Enemy(enemyAt);
            world.AddEnemy(enemy);
            started.Player.Cam.Position = new Vector3(from.X, 0.5f, from.Y);
            started.Player.Cam.Dir = Vector3.UnitX;
            started.Player.VisibleWeapon.Shoot(new GameTime(), world, started.Player);
            return enemy.Health;
        }

        [Fact]
        public void PistolHitsOnlyWhatIsAheadInSightAndNear()
        {
            var pistol = Assert.IsType<Pistol>(started.Player.VisibleWeapon);

            // A hit costs 40, as shown by 100 dropping to 60. The wall blocks the shot at (9,2),
            // (6,3) is off the line of fire, and (12.5,6) is in open line but 10.5 away.
            Assert.Equal(60, HealthAfterShot(new Vector2(2, 2), new Vector2(6, 2)));
            Assert.Equal(100, HealthAfterShot(new Vector2(2, 2), new Vector2(9, 2)));
            Assert.Equal(100, HealthAfterShot(new Vector2(2, 2), new Vector2(6, 3)));
            Assert.Equal(100, HealthAfterShot(new Vector2(2, 6), new Vector2(12.5f, 6)));

            // A GameTime of (10 s, 0) fires at 10 s of total time, so the cooldown lasts for some
            // time but is over within 0.2 s.
            var shot = TimeSpan.FromSeconds(10);
            pistol.Shoot(new GameTime(shot, TimeSpan.Zero), new World(WorldTests.LevelFile), started.Player);
            Assert.True(pistol.IsInCooldown(new GameTime(shot, TimeSpan.Zero)));
            Assert.False(pistol.IsInCooldown(new GameTime(shot + TimeSpan.FromSeconds(0.2), TimeSpan.Zero)));
        }

        [Fact]
        public void EnemiesChaseWhatTheySeeAndShowTheirDeadFrame()
        {
            var world = new World(WorldTests.LevelFile);
            world.Player = started.Player;
            started.Player.Cam.Position = new Vector3(2, 0.5f, 2);
            foreach (var enemy in started.Enemies)
                world.AddEnemy(enemy);
            // One whole second in both total and elapsed time gives one full step, in which the
            // enemy in sight moves 0.5 toward the player.
            var second = new GameTime(TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1));

            world.Update(second);
            Assert.Equal(new Vector2(5.5f, 2), started.Enemies[0].Position);
            Assert.Equal(new Vector2(9, 2), started.Enemies[1].Position);
            Assert.Equal(new Vector2(2, 13), started.Enemies[2].Position);

            // A 200-point hit is more than the full health, so after the next update each enemy is
            // dead, stays where it is and shows its dead frame. Assert.Same works because
            // ContentManager hands back the cached asset for the same name.
            foreach (var enemy in started.Enemies)
                enemy.Hit(200);
            world.Update(second);
            Assert.All(started.Enemies, e => Assert.True(e.Dead));
            Assert.Equal(new Vector2(5.5f, 2), started.Enemies[0].Position);
            Assert.Same(started.Game.Content.Load<Texture2D>("Fensabex/Dead"), started.Enemies[0].Skin);
            Assert.Same(started.Game.Content.Load<Texture2D>("Melsarel/Dead"), started.Enemies[1].Skin);
            Assert.Same(started.Game.Content.Load<Texture2D>("Pelvonix/Dead"), started.Enemies[2].Skin);
        }
    }
}
