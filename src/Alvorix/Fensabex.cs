/*
 * Enemy variant with 200 health and the default speed. Initialize loads two walk frames, a dead
 * frame, an idle loop, three grunts and one dying grunt, and must run before Update because
 * texture starts out null. Update lets the base class move the enemy and handle its sounds first,
 * then picks Skin.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace Alvorix
{
    class Fensabex : Enemy
    {
        Texture2D[] texture;
        public Fensabex(Vector2 pos) : base(pos) 
        {
            Health = 200;
        }

        public override void Initialize(GraphicsDevice graphicsDevice, ContentManager content)
        {
            base.Initialize(graphicsDevice, content);
            texture = new Texture2D[3];
            texture[0] = content.Load<Texture2D>("Fensabex/Walk1");
            texture[1] = content.Load<Texture2D>("Fensabex/Walk2");
            texture[2] = content.Load<Texture2D>("Fensabex/Dead");

            this.Idle = content.Load<SoundEffect>("SFX/AbbeyStein_Fensabex_Idle");
            Grunts = new SoundEffect[] {
                content.Load<SoundEffect>("SFX/AbbeyStein_Fensabex_Grunt_01" )
              , content.Load<SoundEffect>("SFX/AbbeyStein_Fensabex_Grunt_02" )
              , content.Load<SoundEffect>("SFX/AbbeyStein_Fensabex_Grunt_03" ) 
            };
            DyingGrunts = new SoundEffect[] { 
                  content.Load<SoundEffect>("SFX/AbbeyStein_Fensabex_DyingGrunt")
            };
        }

        public override void Update(GameTime gameTime, World world, Player player)
        {
            base.Update(gameTime, world, player);

            // The walk frames alternate four times a second. At 1.3 s, (int)(5.2) = 5 and 5 % 2 =
            // 1, so Walk2 is shown. Once dead, the enemy always shows the Dead frame.
            if (!Dead)
                Skin = texture[((int)(gameTime.TotalGameTime.TotalSeconds * 4)) % 2];
            else
                Skin = texture[2];
        }
    }
}
