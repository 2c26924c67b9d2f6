/*
 * Base enemy: a camera-facing textured quad with health, 3D-positioned sounds and a simple chase
 * of the player. Positions are 2D ground coordinates, where X maps to world X and Y maps to world
 * Z. Initialize must run before Update or Draw, because it creates the effect, the sprite batch
 * and the audio emitter. Hit and the idle timer only queue sound instances in newEffects. The next
 * Update plays them from the emitter's position and moves them to playingEffects, where they are
 * re-positioned every frame until they stop. Subclasses supply Skin, Idle, Grunts and DyingGrunts.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Alvorix
{
    public class Enemy
    {
        public string Name { get; set; }
        public int Health { get; protected set; }
        public Texture2D Skin { get; set; }
        public SpriteBatch batch;

        public Vector2 Position { get; set; }
        /// <summary>
        /// A unit quad from x -0.5 to 0.5 and y 0 to 1, so the sprite's bottom edge sits on the
        /// ground. Draw scales it to the texture's shape.
        /// </summary>
        VertexPositionColorTexture[] vertices;
        int[] indices;
        BasicEffect effect;
        Game1 game;
        protected float Speed { get; set; }
        public bool Dead { get; private set; }
        public TimeSpan DeadTime { get; private set; }
        GraphicsDevice graphicsDevice;

        public float Height { get; private set; }
        public Vector3 Dir { get; set; }

        protected AudioEmitter AudioEmitter { get; private set; }
        public SoundEffect[] Grunts { get; protected set; }
        public SoundEffect[] DyingGrunts { get; protected set; }

        public SoundEffect Idle { get; protected set; }
        SoundEffectInstance idle;
        TimeSpan idleStart;

        Random rnd = new Random();

        public Enemy(Vector2 pos)
        {
            Speed = 0.5f;
            Name = "Enge_man1";
            Health = 100;
            this.Position = pos;
            Height = 0.6f;
            vertices = new VertexPositionColorTexture[4];
            vertices[0] = new VertexPositionColorTexture(new Vector3(-0.5f, 1, 0f), Color.White, new Vector2(0, 0));
            vertices[1] = new VertexPositionColorTexture(new Vector3(0.5f, 1, 0f), Color.White, new Vector2(1, 0));
            vertices[2] = new VertexPositionColorTexture(new Vector3(-0.5f, 0, 0f), Color.White, new Vector2(0, 1));
            vertices[3] = new VertexPositionColorTexture(new Vector3(0.5f, 0, 0), Color.White, new Vector2(1, 1));
            // Two triangles, (0,1,2) and (2,3,1), cover the quad.
            indices = new int[6] { 0, 1, 2, 2, 3, 1 };

            // These start as empty arrays so Hit can test Length without null checks. Subclasses
            // replace them in Initialize.
            Grunts      = new SoundEffect[]{ };
            DyingGrunts = new SoundEffect[]{ };
        }

        public virtual void Initialize(GraphicsDevice graphicsDevice, ContentManager content)
        {
            this.graphicsDevice = graphicsDevice;
            batch = new SpriteBatch(graphicsDevice);
            effect = new BasicEffect(graphicsDevice);
            effect.VertexColorEnabled = true;

            AudioEmitter = new AudioEmitter();
            AudioEmitter.Up = Vector3.UnitY;
            // A random 0–5 second delay before the idle loop starts, so enemies created together
            // do not start their loops in step.
            idleStart = TimeSpan.FromSeconds(rnd.NextDouble() * 5);
        }

        public virtual void Update(GameTime gameTime, World world, Player player)
        {
            // The emitter sits at ground height (Y = 0), the same height the player's listener
            // uses.
            AudioEmitter.Position = new Vector3(Position.X, 0, Position.Y);

            if (Dead)
                DeadTime += gameTime.ElapsedGameTime;

            // The idle loop is created at most once, after the countdown runs out. It is not
            // started for an enemy that is already dead.
            if (idle == null && Idle != null && !Dead)
            {
                if (idleStart > TimeSpan.Zero)
                {
                    idleStart -= gameTime.ElapsedGameTime;
                }
                else
                {
                    idle = Idle.CreateInstance();
                    idle.IsLooped = true;

                    newEffects.Add(idle);
                }
            }

            // Finished instances are dropped before the 3D update, so the list only holds sounds
            // that are still playing.
            playingEffects.RemoveAll(p => p.State != SoundState.Playing);
            foreach (var e in playingEffects)
            {
                e.Apply3D(player.AudioListener, AudioEmitter);
            }

            // Apply3D is called before Play so a new sound starts from the enemy's current
            // position.
            foreach (var ef in newEffects)
            {
                ef.Apply3D(player.AudioListener, AudioEmitter);
                ef.Play();
                playingEffects.Add(ef);
            }
            newEffects.Clear();

            // This return comes after the sound handling, so a dying grunt queued by Hit still
            // plays. A dead enemy never moves.
            if (Dead)
                return;

            // The enemy chases when the squared distance is under 100 (within 10 units) and
            // world.RayHit returns false for the segment between the two. The step is Speed units
            // per second: at Speed 0.5 and a 16 ms frame, it moves 0.008 units toward the player.
            if (Vector2.DistanceSquared(player.Position, this.Position) < 100 && !world.RayHit(player.Position, this.Position))
            { 
                var dir = player.Position - Position;
                dir.Normalize();
                this.Position = this.Position + (float)gameTime.ElapsedGameTime.TotalSeconds * dir * Speed;
            }
        }



        public void Draw(GameTime gameTime, Player player)
        {
            if (Skin == null)
                return;

            // Depth testing keeps sprites behind walls hidden. Culling is off because the quad may
            // face either way. Alpha blending lets transparent texels show through.
            graphicsDevice.DepthStencilState = new DepthStencilState() { DepthBufferEnable = true };
            graphicsDevice.RasterizerState = RasterizerState.CullNone;
            graphicsDevice.BlendState = BlendState.AlphaBlend;
            Vector3 enePos = new Vector3(Position.X, 0, Position.Y);
            
            effect.Texture = Skin;
            // The scale keeps the texture's aspect ratio at a fixed height. For a 64×128 texture
            // and Height 0.6, the quad is 0.3 wide and 0.6 tall. The constrained billboard turns
            // it about the up axis only, so it faces the camera but stays upright.
            effect.World = Matrix.CreateScale(Skin.Width/(float)Skin.Height * Height, Height, 1) * Matrix.CreateConstrainedBillboard(enePos, player.Cam.Position, Vector3.Up, player.Cam.Dir, Vector3.Forward);
            effect.Projection = player.Cam.Projection;
            effect.View = player.Cam.View;
            // Green and blue fall with health, giving a red tint. At 50 health the colour is (1,
            // 0.5, 0.5). A dead enemy is drawn untinted.
            effect.DiffuseColor = (Dead ? Vector3.One : new Vector3(1f, Health / 100.0f, Health / 100.0f));
            effect.TextureEnabled = true;

            foreach (var pass in effect.Techniques[0].Passes)
            {
                pass.Apply();
                // Four vertices, two triangles.
                graphicsDevice.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, vertices, 0, vertices.Length, indices, 0, 2, VertexPositionColorTexture.VertexDeclaration);
            }
        }

        /// <summary>
        /// Instances created but not yet started. Update starts them and moves them to
        /// playingEffects.
        /// </summary>
        System.Collections.Generic.List<SoundEffectInstance> newEffects = new System.Collections.Generic.List<SoundEffectInstance>();
        System.Collections.Generic.List<SoundEffectInstance> playingEffects = new System.Collections.Generic.List<SoundEffectInstance>();
        /// <summary>
        /// Subtracts damage and queues one random grunt. If health reaches zero or below, the grunt
        /// is replaced by a random dying grunt, OnDied runs, and the enemy is marked dead with
        /// DeadTime reset. Further hits are ignored. Health may end below zero.
        /// </summary>
        public void Hit(int hp)
        {
            if (Dead)
                return;

            var snd = Grunts.Length > 0 ? Grunts[rnd.Next(Grunts.Length)] : null;
            
            Health -= hp;
            if (Health <= 0 && !Dead)
            {
                snd = DyingGrunts.Length > 0 ? DyingGrunts[rnd.Next(DyingGrunts.Length)] : null;
                OnDied();
                Dead = true;
                DeadTime = TimeSpan.Zero;
            }

            if (snd != null)
            {
                var effect = snd.CreateInstance();
                newEffects.Add(effect);
            }
        }

        /// <summary>
        /// Stops the idle loop at once when the enemy dies. An override should call this base
        /// method to keep that behaviour.
        /// </summary>
        protected virtual void OnDied()
        {
            if (idle != null)
                idle.Stop(true);
        }
    }
}
