/*
 * Player state tied to a Camera: Position is the camera's X and Z. The constructor registers the
 * player with the World. Initialize must run before Update or Draw, because it creates the weapon
 * and the audio listener. Each Update bobs the eye height by time spent moving, updates the
 * weapon, and moves the listener to the camera. Enemy sounds are positioned relative to that
 * listener.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Alvorix
{
    public enum WieBenIk
    {
        Bas,
        Pelvonix,
        Tim,
        Wellera,
        Fensabex,
        Ixrelor,
        Seltevel,
        Syrarix,
        Lorlalio,
        Norviren
    }

    public class Player
    {
        Texture2D gun;
        Texture2D gunShooting;
        Boolean shooting;
        public string Name { get; set; }
        public int Health { get; set; }
        public WieBenIk Wie { get; set;}
        public Camera Cam { get; set; }
        public bool IsMoving { get; set; }

        SpriteBatch batch;
        TimeSpan lastShot;
        Vector2 gunPosition;
        TimeSpan movingTime;

        public TimeSpan MovingTime { get { return movingTime; } }
        public Weapon VisibleWeapon { get; set; }
        public World World { get; private set; }
        public AudioListener AudioListener { get; private set; }

        public Vector2 Position { get { return new Vector2(Cam.Position.X, Cam.Position.Z); } }

        public Player(string name, World world, Camera camera)
        {
            World = world;
            World.Player = this;
            this.Name = name;
            this.Health = 100;
            Random random = new Random();
            // Next(0, 8) excludes 8, so only the first eight values can be chosen: Lorlalio and
            // Norviren never are.
            Wie = (WieBenIk)random.Next(0, 8);
            this.Cam = camera;
            this.shooting = false;     
        }

        public void Initialize(GraphicsDevice graphics, ContentManager content)
        {
            this.VisibleWeapon = new Pistol();
            VisibleWeapon.Initialize(graphics, content);

            AudioListener = new AudioListener();
        }

        public void Update(GameTime gameTime, World world)
        {
            // The timer resets to zero when the player stops, which puts the eye back at exactly
            // 0.5.
            if (IsMoving)
                movingTime += gameTime.ElapsedGameTime;
            else
                movingTime = TimeSpan.Zero;

            // Eye height moves between 0.485 and 0.515 at 22 radians per second, about 3.5 bobs a
            // second.
            float eyeHeight = (float)(0.5 + Math.Sin(movingTime.TotalSeconds * 22) * 0.015);
            Cam.Position = new Vector3(Cam.Position.X, eyeHeight, Cam.Position.Z);

            VisibleWeapon.Update(gameTime, world, this);
            // The listener sits at ground height, like the enemy emitters, and faces the camera
            // direction.
            AudioListener.Position = new Vector3(Position.X, 0, Position.Y);
            AudioListener.Forward  = Cam.Dir;
            AudioListener.Up       = Vector3.UnitY;
        }

        public void Draw(GameTime gameTime, World world)
        {
            VisibleWeapon.Draw(gameTime, world, this);
        }
        public void MoveForward()
        {
            Cam.Forward();
        }
        public void MoveBackward()
        {
            Cam.Backward();
        }
        public void MoveLeft()
        {
            Cam.Left();
        }
        public void MoveRight()
        {
            Cam.Right();
        }

        public void RotateLeft()
        {
            // Each call turns by 0.08 radians.
            Cam.Rotate(0.08f);
        }
        public void RotateRight()
        {
            Cam.Rotate(-0.08f);
        }
    }
}
