/*
 * Renders a stereo level meter as two vertical bars into a reusable WriteableBitmap. CreateMeter
 * must run first to size the pixel buffer and the bitmap. Each DrawMeter call then repaints every
 * pixel into the buffer, copies it into the bitmap and returns that same bitmap.
 */
using System.Windows.Media;
using System.Windows.Media.Imaging;


namespace QMixWPF
{
    public class LevelMeter
    {
        private int width, height;
        /// <summary>
        /// Pbgra32 stores four bytes per pixel, in the order B, G, R, A.
        /// </summary>
        private int depth = 4; //バイト
        private byte[] pixels;
        private WriteableBitmap bitmap;
        public void CreateMeter(int w, int h)
        {
            width = w;
            height = h;
            int size = width * height * depth; //コピーするバイト数

            //書き込む領域の作成
            pixels = new byte[size];
            double dpi = 96;
            bitmap = new WriteableBitmap(width, height, dpi, dpi, PixelFormats.Pbgra32, null);
        }


        public WriteableBitmap DrawMeter(double Llevel, double Rlevel)
        {
            // A lit channel gets 255 * 0.8, which truncates to 204.
            const double alpha = 0.8;

            int hl;


            // i counts rows from the bottom, so i = 1 lands in buffer row height - 1. With height
            // 100 and a level of 0.6, rows 1 to 60 are lit: rows 1 to 49 green and rows 50 to 60
            // yellow.
            for (int i = 1; i <= height; i++)
            {
                byte r, g, b;
                for (int j = 0; j < width; j++)
                {
                    r = g = b = 0;

                    // With width 20, the left bar covers columns 2 to 8 and the right bar columns
                    // 12 to 18. All other columns stay black.
                    if ((j >= (int)(width * 0.1)) && (j < (int)(width * 0.45)))
                    {
                        if (i <= (int)(height * Llevel))
                        {
                            if (i >= (int)(height * 0.7))        //Red
                            {
                                r = (byte)(255 * alpha);
                            }
                            else if (i >= (int)(height * 0.5))   //Yellow
                            {
                                r = (byte)(255 * alpha);
                                g = (byte)(255 * alpha);
                            }
                            else                    //Green
                            {
                                g = (byte)(255 * alpha);
                            }
                        }
                    }
                    else if ((j > (int)(width * 0.55)) && (j <= (int)(width * 0.9)))
                    {
                        if (i <= (int)(height * Rlevel))
                        {
                            if (i >= (int)(height * 0.7)) //red
                            {
                                r = (byte)(255 * alpha);
                            }
                            else if (i >= (int)(height * 0.5)) //yellow
                            {
                                r = (byte)(255 * alpha);
                                g = (byte)(255 * alpha);
                            }
                            else                    //green
                            {
                                g = (byte)(255 * alpha);
                            }
                        }
                    }

                    // Byte offset of column j in the flipped row, which makes the bars grow
                    // upward.
                    int no = (j * 4) + (height - i) * width * 4; //ピクセルの位置

                    byte A = 255;
                    pixels[no] = b;
                    pixels[no + 1] = g;
                    pixels[no + 2] = r;
                    pixels[no + 3] = A;
                }
            }

            hl = width * depth; //一行のバイト数

            // Copies the whole buffer, using one row's byte count as the stride.
            bitmap.WritePixels(new System.Windows.Int32Rect(0, 0, width, height), pixels, hl, 0, 0);
            return bitmap;
        }
    }
}
