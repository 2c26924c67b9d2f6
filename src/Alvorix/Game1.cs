/*
 * Runs the game. Initialize builds the World from a Level. LoadContent places the camera at the
 * world's start, creates the player and the enemies, and only then calls world.LoadContent. It
 * also starts a looping background sound. Each Update reads the keyboard, turns the camera, moves
 * it with collision sliding, fires the weapon, and then updates the player, the camera view and
 * the world, in that order. Draw renders the world and then the player's weapon on top.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Alvorix
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        Player player;
        static Random Random = new Random();

        public Camera Camera { get; set; }
        World world;

        MouseState originalMouseState;
        SoundEffect roomNoise;

        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);

            graphics.PreferMultiSampling = true;
            //change the resolution
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            Content.RootDirectory = "Content";
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            world = new World(new Level());

            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);

            // The eye starts at height 0.5 over the world's 2D start position; the start
            // position's Y is used as world Z.
            Camera = new Camera(this, new Vector3(world.StartPosition.X, 0.5f, world.StartPosition.Y));
            // Atan2 turns the start direction into an angle. It is stored as a pending Yaw, which
            // UpdateView applies.
            Camera.Yaw = (float) System.Math.Atan2(world.StartDirection.Y, world.StartDirection.X);
            // The camera is not added to Components here, so it is initialized by hand. This call
            // needs GraphicsDevice, which is available at this point.
            Camera.Initialize();
            
            player = new Player("Kees-jan", world, Camera);
            player.Initialize(GraphicsDevice, Content);
            // One extra Melsarel at a fixed spot, in addition to the random ones.
            world.AddEnemy(new Melsarel(new Vector2(10, 4)));

            CreateEnemies();

            world.LoadContent(GraphicsDevice, Content);
            
            Mouse.SetPosition(
                GraphicsDevice.Viewport.Width / 2,
                GraphicsDevice.Viewport.Height / 2);
            originalMouseState = Mouse.GetState();

            roomNoise = Content.Load<SoundEffect>("SFX/Abbeystein_RoomNoise");
            var instance = roomNoise.CreateInstance();
            instance.IsLooped = true;
            instance.Volume = 0.2f;
            instance.Play();

            // Rebuilds the view after the setup above.
            Camera.UpdateView();
        }
        private void CreateEnemies()
        {
            // count is a real number in [10, 40). The loops add about one third, two thirds and
            // all of count: with count = 20.5, that is 7 Pelvonix, 14 Fensabex and 21 Melsarel.
            var count = 10 + 30 * Random.NextDouble();

            for (int i = 0; i < count * 1 / 3.0; i++)
            {
                world.AddEnemy(new Pelvonix(world.RandomPosition()));
            }
            for (int i = 0; i < count * 2 / 3.0; i++)
            {
                world.AddEnemy(new Fensabex(world.RandomPosition()));
            }
            for (int i = 0; i < count * 3 / 3.0; i++)
            {
                world.AddEnemy(new Melsarel(world.RandomPosition()));
            }
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        protected override void Update(GameTime gameTime)
        {
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
                this.Exit();

            float fwdSpeed = 0;


            // Turns at 2 radians per second. Left turns add yaw and right turns subtract it.
            if (Keyboard.GetState().IsKeyDown(Keys.A) || Keyboard.GetState().IsKeyDown(Keys.Left))
            {
                Camera.Yaw += (float)gameTime.ElapsedGameTime.TotalSeconds * 2;
                Camera.UpdateView();
            }
            if (Keyboard.GetState().IsKeyDown(Keys.D) || Keyboard.GetState().IsKeyDown(Keys.Right))
            {
                Camera.Yaw -= (float)gameTime.ElapsedGameTime.TotalSeconds * 2;
                Camera.UpdateView();
            }
            if (Keyboard.GetState().IsKeyDown(Keys.W) || Keyboard.GetState().IsKeyDown(Keys.Up))
            {
                // fwdSpeed ends up -1, 0 or 1. Holding forward and backward together cancels out.
                fwdSpeed++;
            }
            if (Keyboard.GetState().IsKeyDown(Keys.S) || Keyboard.GetState().IsKeyDown(Keys.Down))
            {
                fwdSpeed--;
            }
            if (Keyboard.GetState().IsKeyDown(Keys.Space) && 
                !player.VisibleWeapon.IsInCooldown(gameTime)) 
            {
                player.VisibleWeapon.Shoot(gameTime, world, player);
            }
            if (Keyboard.GetState().IsKeyDown(Keys.Escape))
            {
                this.Exit();
            }

            // look ahead a little locally
            if (fwdSpeed != 0)
            {
                // The move is 2 units per second along the camera's facing on the XZ plane: a 16
                // ms frame gives 0.032 units.
                var mvdir = new Vector2(Camera.Dir.X, Camera.Dir.Z) * fwdSpeed * 2 * (float)gameTime.ElapsedGameTime.TotalSeconds;
                var position = new Vector2(Camera.Position.X, Camera.Position.Z);

                // dist is the fraction of the move still to do. Each pass tests a circle of radius
                // 0.2 at the target. On a hit, the circle is pushed out along the returned normal
                // and dist shrinks by the fraction travelled. The part of the move along the
                // normal is then removed, so the rest slides along the wall. The loop stops after
                // 5 passes, when dist drops to 0.1 or below, or when the path is clear.
                float dist = 1;
                for (int i = 0; i < 5 && dist > 0.1f; i++)
                {
                    Vector2 projNormal;
                    float penetrationDist;
                    if (world.Intersects(position + mvdir * dist, 0.2f, out projNormal, out penetrationDist))
                    {
                        var extPoint = position + mvdir * dist + projNormal * penetrationDist;
                        var v = (extPoint - position);
                        var d = v.Length() / (mvdir * dist).Length();
                        dist -= d;
                        position = extPoint;
                        mvdir -= Vector2.Dot(mvdir, projNormal) * projNormal;
                    }
                    else
                    {
                        position += mvdir * dist;
                        break;
                    }
                }

                // Only X and Z change here. Y belongs to the head bob set in Player.Update.
                Camera.Position = new Vector3(position.X, Camera.Position.Y, position.Y);
            }
            // IsMoving drives the player's bob timer.
            player.IsMoving = fwdSpeed != 0;
            
            player.Update(gameTime, world);
            // The view is rebuilt after Player.Update, so the bobbed eye height shows this frame.
            Camera.UpdateView();
            world.Update(gameTime);
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);
            
            // The world is drawn first, so the player's weapon is drawn over it.
            world.Draw(gameTime, GraphicsDevice, Camera.Projection, Camera.View, Matrix.Identity);

            player.Draw(gameTime, world);

            base.Draw(gameTime);
        }
    }
}
