/*
 * Turns a colour bitmap into a black-and-white one by error diffusion or ordered thresholding.
 * Dithering converts each pixel to grey with GrauBerechnen and stretches the grey range to 0..255
 * in DitheringArray. It then calls DitheringBerechnen for each pixel of an inner region in row
 * order, which sets the pixel to 0 or 1 and, for the diffusion kernels, pushes its error onto
 * unvisited neighbours. Finally every 0 is painted black and every other value white.
 * DitheringArray is the state the two methods share, and it keeps the result after the call.
 */
using System.Drawing;

namespace VELSATO.Imaging
{
    public class Dither
    {
        //Ditheringarray das die Helligkeitswerte und/oder die geänderten enthält.
        public int[,] DitheringArray; 

        //Schwellwertmatrix für Ordered4x4 (Bayer).
        private static readonly int[,] Bayer4x4 = { { 0, 8, 2, 10 }, { 12, 4, 14, 6 }, { 3, 11, 1, 9 }, { 15, 7, 13, 5 } };

        /* Hauptfunktion Dithering.
         *  übergibt das originalbild und den gewählten Algorithmus
         */
        public Bitmap Dithering(Bitmap Orginalbild, Ditheringalgorithm lDithering)
        {
            //Größe des Bildes ermitteln.
            int Höhe = Orginalbild.Height;
            int Breite = Orginalbild.Width;

            //Größe des Ditheringarray setzen.
            DitheringArray = new int[Höhe, Breite];

            //x und y sind die Koordinaten die am Anfang auf 0 gesetzt werden.
            int x = 0;
            int y = 0;

            /* Rot, Grün und Blau für die Farbwerte
             * Inversbild zeigt das Dithering.
             */
            Bitmap Inversbild = new Bitmap(Breite, Höhe);
            int Rot = 0;
            int Gruen = 0;
            int Blau = 0;
            int Grau = 0;

            /* 256 Werte von Schwarz bis Weiß
             * die Anzahl der Pixel auf denen der Wert vorhanden ist
             * wird ermittelt.
             */
            double[] Helligkeit = new double[256];
            for (int i = 0; i < 256; i++)
            {
                Helligkeit[i] = 0;
            }

            //Für alle Pixel die Helligkeit ermitteln und im Ditheringarray ablegen.

            for (x = 0; x < Breite; x++)
            {
                for (y = 0; y < Höhe; y++)
                {
                    Color Farbe = Orginalbild.GetPixel(x, y);
                    Rot = Farbe.R;
                    Gruen = Farbe.G;
                    Blau = Farbe.B;
                    Grau = GrauBerechnen(Rot, Gruen, Blau);
                    Helligkeit[Grau]++;
                    // DitheringArray is indexed [row, column], the reverse of GetPixel's (x, y)
                    // order.
                    DitheringArray[y, x] = Grau;
                }
            }

            /* Berechnung des histogrammes
             */
            int Anfang = -1;
            // Anfang starts at -1 as a not-found mark. After the scan it holds the darkest grey
            // present and Ende the brightest.
            int Ende = 0;
            for (int i = 0; i < 256; i++)
            {
                if (Helligkeit[i] > 0 && Anfang == -1)
                {
                    Anfang =  i;
                }
                if (Helligkeit[i] > 0)
                {
                    Ende = i;
                }
            }

            // Kontrastspreitzung wird ermittelt.

            double Kontrastspreitzung = 255d / (Ende - Anfang);
            // A single grey value makes the division 255d / 0, which gives infinity rather than
            // throwing. It is replaced by 1, so every pixel stretches to 0 and, since 0 falls
            // below every threshold, the whole picture turns black.
            if (Ende == Anfang)
            {
                Kontrastspreitzung = 1;
            }

            // und angewendet.

            for (x = 0; x < Breite; x++)
            {
                for (y = 0; y < Höhe; y++)
                {
                    // With darkest 50 and brightest 200 the factor is 255 / 150 = 1.7, so grey 125
                    // becomes (125 - 50) * 1.7 = 127.5 and is stored as 127. The clamps hold the
                    // result in 0..255.
                    double Pixelfarbe = DitheringArray[y, x] - Anfang;
                    Pixelfarbe *= Kontrastspreitzung;
                    if (Pixelfarbe > 255)
                    {
                        Pixelfarbe = 255;
                    }
                    if (Pixelfarbe < 0)
                    {
                        Pixelfarbe = 0;
                    }
                    DitheringArray[y, x] = (int)Pixelfarbe;
                }
            }

            /* Variablendeklaration.
             * AnfangX,EndeX,AnfangY,EndeY gibt die wird im Algorithmus des
             * verwendeten Ditheringfilter abgespeichert und
             * definiert um wieviel den Filter gegenüber dem vorherigen
             * Punkt verschoben ist.
             */
            int AnfangX, EndeX, AnfangY, EndeY;

            // Fehlerdiffussion / Ditheringfilter wird hinsichtlich der gewählten Option gesetzt.

            if (lDithering == Ditheringalgorithm.FloydSteinberg)
            {
                AnfangX = 0;
                EndeX = Höhe - 1;
                AnfangY = 1;
                EndeY = Breite - 1;
            }
            else if (lDithering == Ditheringalgorithm.Fans)
            {
                AnfangX = 0;
                EndeX = Höhe - 1;
                AnfangY = 2;
                EndeY = Breite - 1;
            }
            else if (lDithering == Ditheringalgorithm.Jarvis)
            {
                AnfangX = 0;
                EndeX = Höhe - 2;
                AnfangY = 2;
                EndeY = Breite - 2;
            }
            else
            {
                AnfangX = 0;
                EndeX = Höhe - 2;
                AnfangY = 2;
                EndeY = Breite - 2;
            }

            //Algorithmus wird pro Pixel aufgerufen.

            for (x = AnfangX; x < EndeX; x++)
            {
                // These bounds keep each kernel write inside the array. Floyd-Steinberg reaches
                // one row down and one column either side, Fans reaches two columns left, and
                // Jarvis and the rest reach two rows down and two columns either side. Pixels
                // outside this region are never thresholded and keep their stretched grey.
                for (y = AnfangY; y < EndeY; y++)
                {
                    DitheringBerechnen(x, y, lDithering);
                }
            }

            // Bild wird entsprechend des Algorithmus generiert.

            Color Schwarz = Color.FromArgb(0, 0, 0);
            Color Weiss = Color.FromArgb(255, 255, 255);
            Color Pixelfarbeinvers = new Color();

           

            // Here y runs over columns and x over rows, the reverse of the loops above, so
            // DitheringArray[x, y] and SetPixel(y, x) address the same pixel.
            for (y = 0; y < Breite; y++)
            {
                for (x = 0; x < Höhe; x++)
                {
                    // Only 0 becomes black. A thresholded white pixel holds 1, and an unvisited
                    // border pixel is white unless its stretched grey is 0.
                    if (DitheringArray[x, y] == 0)
                    {
                        Pixelfarbeinvers = Schwarz;
                    }
                    else
                    {
                        Pixelfarbeinvers = Weiss;
                    }
                    Inversbild.SetPixel(y, x, Pixelfarbeinvers);
                }
            }

            // zurückgabe des generierten Bildes.

            return Inversbild;
        }

        /* Funktion Graukonvertierung
         * übergibt RGB Farbwert und rechnet in Grauwert um
         * gibt den Grauwert zurück .
         */
        public static int GrauBerechnen(int rot, int gruen, int blau)
        {

            // Umrechnungsformel. Die gewählte entspricht dem Menschliche Augen.

            float Grau = 0;
            // The weights sum to 1, so the truncated result stays within 0..255 and can index the
            // 256-entry histogram. For example, pure red (255, 0, 0) gives about 76.5, returned as
            // 76.
            Grau = 0.3f * rot + 0.59f * gruen + 0.11f * blau;
            return (int)Grau;
        }

        //einzelner Pixel wird abhängig der Position des Pixels sowie des Algorithmus verändert.
        private void DitheringBerechnen(int Zeile, int Spalte, Ditheringalgorithm lDithering)
        {
            int Faktor = 0;
            int StattDurch = 16;

            // Each divisor is the sum of its kernel's weights below (Floyd-Steinberg 3+5+1+7 = 16,
            // Fans 1+3+5+7 = 16, Jarvis 48, Stucki 42), so a pixel's whole error is shared out
            // apart from truncation.
            if (lDithering == Ditheringalgorithm.FloydSteinberg)
            {
                StattDurch = 16;
            }
            else if (lDithering == Ditheringalgorithm.Fans)
            {
                StattDurch = 16;
            }
            else if (lDithering == Ditheringalgorithm.Jarvis)
            {
                StattDurch = 48;
            }
            else
            {
                StattDurch = 42; // Stucki
            }

            int Schwelle = 128;
            if (lDithering == Ditheringalgorithm.Ordered4x4)
            {
                // Ordered4x4 compares against a Bayer cell scaled to 8..248. At row 5, column 6
                // the cell is [1, 2] = 14, giving 14 * 16 + 8 = 232. No diffusion branch below
                // matches it, so it only thresholds.
                Schwelle = Bayer4x4[Zeile % 4, Spalte % 4] * 16 + 8;
            }

            if (DitheringArray[Zeile, Spalte] < Schwelle)
            {
                // Integer division truncates toward zero. Grey 100 gives 100 / 16 = 6, and
                // Floyd-Steinberg then adds 18, 30, 6 and 42 to the neighbours, 96 of the 100.
                Faktor = DitheringArray[Zeile, Spalte] / StattDurch;
                DitheringArray[Zeile, Spalte] = 0;
            }
            else
            {
                // A white pixel carries a negative error: grey 200 gives (200 - 255) / 16 = -3,
                // which darkens the neighbours. Storing 1 instead of 255 is enough, since the
                // output only tests for 0.
                Faktor = (DitheringArray[Zeile, Spalte] - 255) / StattDurch;
                DitheringArray[Zeile, Spalte] = 1;
            }

            // Ditheringfilter holt die Algorithmus und wendet diese pro Pixel an.

            if (lDithering == Ditheringalgorithm.FloydSteinberg)
            {
                // As in every kernel here, writes go only to the next rows or to the right, to
                // pixels the row-order loop has not yet visited.
                DitheringArray[Zeile + 1, Spalte - 1] += Faktor * 3;
                DitheringArray[Zeile + 1, Spalte] += Faktor * 5;
                DitheringArray[Zeile + 1, Spalte + 1] += Faktor * 1;
                DitheringArray[Zeile, Spalte + 1] += Faktor * 7;
            }
            else if (lDithering == Ditheringalgorithm.Fans)
            {
                DitheringArray[Zeile + 1, Spalte - 2] += Faktor;
                DitheringArray[Zeile + 1, Spalte - 1] += Faktor * 3;
                DitheringArray[Zeile + 1, Spalte] += Faktor * 5;
                DitheringArray[Zeile, Spalte + 1] += Faktor * 7;
            }
            else if (lDithering == Ditheringalgorithm.Jarvis)
            {
                DitheringArray[Zeile + 1, Spalte - 2] += Faktor * 3;
                DitheringArray[Zeile + 2, Spalte - 2] += Faktor * 1;
                DitheringArray[Zeile + 1, Spalte - 1] += Faktor * 5;
                DitheringArray[Zeile + 2, Spalte - 1] += Faktor * 3;
                DitheringArray[Zeile + 1, Spalte] += Faktor * 7;
                DitheringArray[Zeile + 2, Spalte] += Faktor * 5;
                DitheringArray[Zeile, Spalte + 1] += Faktor * 7;
                DitheringArray[Zeile + 1, Spalte + 1] += Faktor * 5;
                DitheringArray[Zeile + 2, Spalte + 1] += Faktor * 3;
                DitheringArray[Zeile, Spalte + 2] += Faktor * 5;
                DitheringArray[Zeile + 1, Spalte + 2] += Faktor * 3;
                DitheringArray[Zeile + 2, Spalte + 2] += Faktor * 1;
            }
            else if (lDithering == Ditheringalgorithm.Stucki)
            {
                DitheringArray[Zeile + 1, Spalte - 2] += Faktor * 2;
                DitheringArray[Zeile + 2, Spalte - 2] += Faktor * 1;
                DitheringArray[Zeile + 1, Spalte - 1] += Faktor * 4;
                DitheringArray[Zeile + 2, Spalte - 1] += Faktor * 2;
                DitheringArray[Zeile + 1, Spalte] += Faktor * 8;
                DitheringArray[Zeile + 2, Spalte] += Faktor * 4;
                DitheringArray[Zeile, Spalte + 1] += Faktor * 8;
                DitheringArray[Zeile + 1, Spalte + 1] += Faktor * 4;
                DitheringArray[Zeile + 2, Spalte + 1] += Faktor * 2;
                DitheringArray[Zeile, Spalte + 2] += Faktor * 4;
                DitheringArray[Zeile + 1, Spalte + 2] += Faktor * 2;
                DitheringArray[Zeile + 2, Spalte + 2] += Faktor * 1;
            }
        }
    }
}
