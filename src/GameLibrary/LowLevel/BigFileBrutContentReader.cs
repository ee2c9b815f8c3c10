using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using System.Text;
using Microsoft.Xna.Framework.Graphics;

namespace GameLibrary.LowLevel
{
    // Cette classe sera charg√©e d'importer un "Big file"
    public class BigFileBrutContentReader : ContentTypeReader<BIG_FILE_BRUT>
    {
        // ATTRIBUTS
         static byte[] spriteData;

        protected override BIG_FILE_BRUT Read(ContentReader input, BIG_FILE_BRUT existingInstance)
        {
            BIG_FILE_BRUT BigFile=BIG_FILE_BRUT.Default;

            List<UInt32> largeurPixels= new List<UInt32>();
            // Header
            input.ReadInt32();
            // The header is five Int32s and only the third, the sprite count, is used; the others
            // are read just to advance the stream.
            input.ReadInt32();
            int nSprites = input.ReadInt32();
            input.ReadInt32();
            input.ReadInt32();

            // On recup√®re le pitch (l'espace qu'il faut sauter pour √™tre sur le prochain sprite) et le nom.
            for (int i = 0; i < nSprites; i++)
            {
                // Enleve la largeur de stockage en byte pour XNA
                largeurPixels.Add((uint)input.ReadInt32());

                // On enl√®ve la hauteur.
                input.ReadInt32();

                // Le nom est un tableau de 256 caract√®res ! On le convertit en caract√®res standards...
                byte[] str = input.ReadBytes(256);
                // Each name must hold a '\0' within its 256 bytes; everything from the first one
                // on is dropped.
                string n_str = System.Text.Encoding.UTF8.GetString(str,0,256);
                // On enleve les chararct√®res de trop
                int nb_caractere_en_trop = n_str.Length - n_str.IndexOf('\0') ;
                n_str=n_str.Remove(n_str.IndexOf('\0'),nb_caractere_en_trop);
                BigFile.m_names.Add(n_str);
            }

            // On r√©cup√®re les bytes !
            for (int i=0; i<nSprites;i++)
            {
                    // All descriptors precede all pixel data, so sprite i's bytes match the length
                    // stored first in descriptor i.
                    spriteData = input.ReadBytes((int)largeurPixels[i]);

                GraphicsDevice graphicsDevice = ((IGraphicsDeviceService)input.ContentManager.ServiceProvider.GetService(typeof(IGraphicsDeviceService))).GraphicsDevice;


                // On envoie √† la structure son sprite afin qu'il puisse l'afficher.
                BigFile.m_sprites.Add(new CLASS_SPR_LOAD(spriteData,graphicsDevice));
            }

            return BigFile;
        }
    }
}
