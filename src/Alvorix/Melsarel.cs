/*
 * Enemy variant with 50 health and speed 1.4, almost three times the default 0.5. Initialize loads
 * four walk frames, a dead frame, an idle loop, three grunts and one dying grunt, and must run
 * before Update because texture starts out null. Update lets the base class move the enemy and
 * handle its sounds before choosing Skin.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace Alvorix
{
    class Melsarel : Enemy
    {
        Texture2D[] texture;
        public Melsarel(Vector2 pos): base(pos) 
        {
            Health = 50;
            Speed = 1.4f;
        }

        public override void Initialize(GraphicsDevice graphics, ContentManager content)
        {
 	        base.Initialize(graphics, content);
            texture = new Texture2D[5];
            texture[0] = content.Load<Texture2D>("Melsarel/Walk1");
            texture[1] = content.Load<Texture2D>("Melsarel/Walk2");
            texture[2] = content.Load<Texture2D>("Melsarel/Walk3");
            texture[3] = content.Load<Texture2D>("Melsarel/Walk4");
            texture[4] = content.Load<Texture2D>("Melsarel/Dead");

            this.Idle = content.Load<SoundEffect>("SFX/AbbeyStein_Melsarel_Idle");
            Grunts = new SoundEffect[] {
                content.Load<SoundEffect>("SFX/AbbeyStein_Melsarel_Grunt_01" )
              , content.Load<SoundEffect>("SFX/AbbeyStein_Melsarel_Grunt_02" )
              , content.Load<SoundEffect>("SFX/AbbeyStein_Melsarel_Grunt_03" ) 
            };
            DyingGrunts = new SoundEffect[] { 
                  content.Load<SoundEffect>("SFX/AbbeyStein_Melsarel_DyingGrunt")
            };
        }

        public override void Update(GameTime gameTime, World world, Player player)
        {
            base.Update(gameTime, world, player);
            
            // Eight frames a second over four walk images, so one full cycle takes 0.5 s. At 2.3
            // s, (int)(18.4) = 18 and 18 % 4 = 2, which picks Walk3. A dead enemy shows index 4.
            if (!Dead)
                Skin = texture[((int)(gameTime.TotalGameTime.TotalSeconds * 8)) % 4];
            else
                Skin = texture[4];
        }
    }
}
