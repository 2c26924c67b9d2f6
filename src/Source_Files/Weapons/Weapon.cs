using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Alvorix
{
  /// <summary>
  /// Gun drawn as a screen overlay. Subclasses set the textures and times, and Initialize must run
  /// before Draw.
  /// </summary>
  public class Weapon
  {
    // Saves the last time the gun shot
    private TimeSpan lastShot = TimeSpan.MinValue;

    // Get the gun's texture
    public Texture2D GunTextureShoot { get; protected set; }

    // Get the gun's texture
    public Texture2D GunTexture { get; protected set; }

    // Get the gun's cooldown time
    public TimeSpan CooldownTime { get; protected set; }

    // Get the gun's how long to show the shooting texture
    public TimeSpan ShootTextureTime { get; protected set; }

    // A private variable for the spriteBatch
    SpriteBatch spriteBatch;

    // A private variable for the graphicsDevice
    GraphicsDevice graphicsDevice;

    public virtual void Initialize(GraphicsDevice graphicsDevice, ContentManager content)
    {
      // Saves the graphicsDevice to a class variable.
      this.graphicsDevice = graphicsDevice;

      // Makes a new instance of the Spritebatch, for drawing the gun.
      this.spriteBatch = new SpriteBatch(graphicsDevice);
    }

    public void Update(GameTime gameTime, World world, Player player)
    {
    }

    public void Draw(GameTime gameTime, World world, Player player)
    {
      this.spriteBatch.Begin();
      // Bobs up to ±5 px; the period is 2π/12 ≈ 0.52 s of MovingTime, and the offset is 0 when
      // MovingTime is 0.
      float x = (float)(Math.Sin(player.MovingTime.TotalSeconds * 12 - Math.PI) * 5);

      var viewport = this.graphicsDevice.Viewport;
      // Drawn at twice its size, centered horizontally, with its bottom on the screen edge.
      var pos = new Vector2(viewport.Width / 2 - GunTexture.Width, viewport.Height - GunTexture.Height * 2);

      // The firing texture shows for ShootTextureTime after a shot, 20 px lower and sized from
      // GunTexture.
      if (this.lastShot + ShootTextureTime < gameTime.TotalGameTime) {
        this.spriteBatch.Draw(GunTexture, new Rectangle((int)(pos.X + x), (int)pos.Y, GunTexture.Width * 2, GunTexture.Height * 2), Color.White);
      } else {
        this.spriteBatch.Draw(GunTextureShoot, new Rectangle((int)(pos.X + x), ((int)pos.Y) + 20, GunTexture.Width * 2, GunTexture.Height * 2), Color.White);
      }
      this.spriteBatch.End();
    }

    // check if the gun on cooldown

    public bool IsInCooldown(GameTime gameTime)
    {
      // True until CooldownTime has passed since the last Shoot; Shoot itself does not check it.
      return this.lastShot + CooldownTime > gameTime.TotalGameTime;
    }

    // Responsible for scoring hit or what happens when the gun is shot.
    public virtual void Shoot(GameTime gameTime, World world, Player player)
    {
      // Overrides must call this to start the cooldown and the firing texture.
      this.lastShot = gameTime.TotalGameTime;
    }

  }

  class Pistol : Weapon
  {
    // the bullet effect array
    SoundEffect[] effects;

    // a Random variable
    System.Random rnd = new Random();

    // Sould be initiated with both different times @ the given floats.
    public Pistol()
    {
      // At most five shots per second; the firing texture ends 0.05 s before the next shot is
      // allowed.
      CooldownTime = TimeSpan.FromSeconds(0.2f);
      ShootTextureTime = TimeSpan.FromSeconds(0.15f);
    }

    public override void Initialize(GraphicsDevice graphicsDevice, ContentManager content)
    {
      base.Initialize(graphicsDevice, content);

      // THe gun texture will be loaded from a texture called "gun1"
      GunTexture = content.Load<Texture2D>("gun1");

      // The shoot texture will be loaded from a texture called "gun2"
      GunTextureShoot = content.Load<Texture2D>("gun2");

      // The effects called 3 times to trigger each sound effect,
      effects = new SoundEffect[3];
      for (int i = 0; i < effects.Length; i++) {
        effects[i] = content.Load<SoundEffect>("SFX/Abeystein_GunShot_0" + (i + 1));
      }
    }

    public override void Shoot(GameTime gameTime, World world, Player player)
    {
      // Select all enemies that can be shot. I.E. they're close to the center
      // of the screen, alive and not behind walls
      foreach (var enemy in
        from e in world.Enemies
        where !e.Dead
        where !world.RayHit(player.Position, e.Position)
        select e)
      {
        // Calculate vector
        var dest = enemy.Position - player.Position;
        // Hits need dist < 10 and an angle within atan(0.2 / dist), about 0.02 rad at dist 10. At
        // dist 0 the angle is NaN and nothing hits.
        var dist = dest.Length();
        // The camera direction is flattened to X and Z, matching the 2D (x, z) world.
        var f = Vector2.Normalize(new Vector2(player.Cam.Dir.X, player.Cam.Dir.Z));

        // Calculate angle between direction and enemy
        var angle = (float)(Math.Acos(Vector2.Dot(dest / dist, f)));

        // Find max angle at which this guy is in the line-of-fire
        var maxangle = (float)((Math.Atan(0.2f / dist) + MathHelper.TwoPi) % MathHelper.TwoPi);

        // Check if angle right and dist close enough
        if (angle <= maxangle && dist < 10.0f)
        {
          // It is shot
          enemy.Hit(40);
        }
      }

      // play a random sfx
      var effect = effects[this.rnd.Next(0, effects.Length)].CreateInstance();
      // A fresh instance per shot lets overlapping shots sound together.
      effect.Volume = 0.1f;
      effect.Play();

      base.Shoot(gameTime, world, player);
    }
  }
}
