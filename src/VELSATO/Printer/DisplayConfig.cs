/*
 * Holds display layout settings as plain public-field objects nested under T2DisplaySettings: a
 * progress bar, display text with a list of stall screens, and three animation file names, with a
 * DisplayFrame placing each element that has one. Every class offers a default constructor with
 * fixed defaults, a copy constructor that builds fresh nested objects, and an Equal method that
 * compares field by field. Equal on a parent calls Equal on each child, so two settings trees are
 * equal only when every nested value matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace VELSATO.Printer
{
    public class DisplayFrame
    {
        public int X;
        public int Y;
        public int Width;
        public int Height;

        /// <summary>
        /// The default frame sits at the origin and spans 480 by 272. ProgressBar and StallScreen
        /// use it as their default placement.
        /// </summary>
        public DisplayFrame()
        {
            X = 0;
            Y = 0;
            Width = 480;
            Height = 272;
        }

        /// <summary>
        /// Copies the four int fields, so later changes to src do not reach this copy. Passing a
        /// null src throws.
        /// </summary>
        public DisplayFrame(DisplayFrame src)
        {
            this.X = src.X;
            this.Y = src.Y;
            this.Width = src.Width;
            this.Height = src.Height;
        }

        /// <summary>
        /// fRetval collects "some field differs" and is negated at the end. Example: frames that
        /// differ only in Width, 480 against 800, set fRetval on the Width line, so Equal returns
        /// false. The argument must not be null.
        /// </summary>
        public bool Equal( DisplayFrame obj )
        {
            bool fRetval = false;
            fRetval |= !( this.X == obj.X );
            fRetval |= !( this.Y == obj.Y );
            fRetval |= !( this.Width == obj.Width );
            fRetval |= !( this.Height == obj.Height );
            return !fRetval;
        }
    }



    public class ProgressBar
    {
        public DisplayFrame ProgressBarFrame;                                 // default screen
        public string ProgressBarBorder;                                    // HTML color
        public int ProgressBarBorderPixels;
        public string ProgressBarFill;                                      // HTML color

        public ProgressBar()
        {
            ProgressBarFrame = new DisplayFrame();
            ProgressBarBorder = "000000";                                   // black
            ProgressBarFill = "999999";                                     // gray
            ProgressBarBorderPixels = 2;
        }

        /// <summary>
        /// A new DisplayFrame is built so the copy and src never share a frame. The strings can be
        /// shared because .NET strings are immutable.
        /// </summary>
        public ProgressBar(ProgressBar src)
        {
            ProgressBarFrame = new DisplayFrame(src.ProgressBarFrame);
            ProgressBarBorder = src.ProgressBarBorder;
            ProgressBarFill = src.ProgressBarFill;
            ProgressBarBorderPixels = src.ProgressBarBorderPixels;
        }
        
        /// <summary>
        /// Colors are compared with string !=, which is ordinal and case-sensitive. So "ffffff" and
        /// "FFFFFF" count as different even though they name the same color.
        /// </summary>
        public bool Equal(ProgressBar obj)
        {
            bool fRetval = false;
            fRetval |= !( this.ProgressBarFrame.Equal( obj.ProgressBarFrame ) );
            fRetval |= ( this.ProgressBarBorder != obj.ProgressBarBorder );
            fRetval |= ( this.ProgressBarFill != obj.ProgressBarFill );
            fRetval |= !( this.ProgressBarBorderPixels == obj.ProgressBarBorderPixels );
            return !fRetval;
        }
    }


    public class StallScreen
    {
        public string StallReason;
        public DisplayFrame PositionFrame;
        public string Color;                                                // HTML color
        public string BgColor;                                              // HTML color
        public string Text;

        /// <summary>
        /// Text and background both default to black, with an empty reason and empty text.
        /// </summary>
        public StallScreen()
        {
            StallReason = "";
            PositionFrame = new DisplayFrame();                     // default screen
            Color = "000000";                                       // black
            BgColor = "000000";                                     // black
            Text = "";
        }

        public StallScreen(StallScreen src)
        {
            StallReason = src.StallReason;
            PositionFrame = new DisplayFrame(src.PositionFrame);
            Color = src.Color;
            BgColor = src.BgColor;
            Text = src.Text;
        }
        
        /// <summary>
        /// All five fields must match, StallReason included, and the frame is compared through
        /// DisplayFrame.Equal.
        /// </summary>
        public bool Equal( StallScreen obj )
        {
            bool fRetval = false;
            fRetval |= ( this.StallReason != obj.StallReason );
            fRetval |= !( this.PositionFrame.Equal( obj.PositionFrame ) ); 
            fRetval |= (this.Color != obj.Color );
            fRetval |= (this.BgColor != obj.BgColor );
            fRetval |= (this.Text != obj.Text );
            return !fRetval;
        }
    }


    public class DisplayText
    {
        public int LineDistance;
        /// <summary>
        /// Order matters: Equal compares the entries position by position.
        /// </summary>
        public List<StallScreen> UserStallScreen;

        public DisplayText()
        {
            LineDistance = 30;
            UserStallScreen = new List<StallScreen>();
        }

        /// <summary>
        /// Each StallScreen is copied rather than shared. If src.UserStallScreen is null, or an
        /// item copy throws, the empty catch swallows the exception. The copy then keeps only the
        /// items added before that point.
        /// </summary>
        public DisplayText( DisplayText src )
        {
            LineDistance = src.LineDistance;

            UserStallScreen = new List<StallScreen>();
            try
            {
                foreach (StallScreen item in src.UserStallScreen)
                {
                    UserStallScreen.Add(new StallScreen(item));
                }
            }
            catch
            {
            }
        }

        public bool Equal(DisplayText obj)
        {
            bool fRetval = false;
            fRetval |= !( this.LineDistance == obj.LineDistance );
            fRetval |= !( this.UserStallScreen.Count == obj.UserStallScreen.Count );
            // The index loop runs only when the counts match, so obj.UserStallScreen[i] is never
            // out of range. Example: with lists of 2 and 3 entries the loop is skipped and Equal
            // returns false.
            if( fRetval == false )
            {
                for( int i = 0; i < this.UserStallScreen.Count; i++ )
                {
                    fRetval |= !( this.UserStallScreen[i].Equal( obj.UserStallScreen[i] ) );
                }
            }
            return !fRetval;
        }
    }

    public class DisplayAnimation
    {
        /// <summary>
        /// The three file names are compared as exact strings. An empty string is the default for
        /// each.
        /// </summary>
        public string File01;
        public string File02;
        public string File03;

        public DisplayAnimation()
        {
            File01 = "";
            File02 = "";
            File03 = "";
        }

        public DisplayAnimation(DisplayAnimation src)
        {
            File01 = src.File01;
            File02 = src.File02;
            File03 = src.File03;
        }

        public bool Equal( DisplayAnimation obj )
        {
            bool fRetval = false;
            fRetval |= ( this.File01 != obj.File01 );
            fRetval |= ( this.File02 != obj.File02 );
            fRetval |= ( this.File03 != obj.File03 );
            return !fRetval;
        }
    }

    public class T2DisplaySettings
    {
        public ProgressBar UserProgressBar;
        public DisplayText UserDisplayText;
        public DisplayAnimation UserDisplayAnimation;
        /// <summary>
        /// This string is separate from DisplayText.UserStallScreen, which is a list. Equal and the
        /// copy constructor treat the two independently.
        /// </summary>
        public string UserStallScreen;

        public T2DisplaySettings()
        {
            UserProgressBar = new ProgressBar();
            UserDisplayText = new DisplayText();
            UserDisplayAnimation = new DisplayAnimation();
            UserStallScreen = "";
        }

        /// <summary>
        /// The copy is deep: each component goes through its own copy constructor.
        /// </summary>
        public T2DisplaySettings( T2DisplaySettings src )
        {
            UserProgressBar = new ProgressBar( src.UserProgressBar );
            UserDisplayText = new DisplayText( src.UserDisplayText );
            UserDisplayAnimation = new DisplayAnimation( src.UserDisplayAnimation );
            UserStallScreen = src.UserStallScreen;
        }

        /// <summary>
        /// All four comparisons run without short-circuiting. Each nested object in both instances
        /// must be non-null.
        /// </summary>
        public bool Equal( T2DisplaySettings obj )
        {
            bool fRetval = false;
            fRetval |= !( this.UserProgressBar.Equal( obj.UserProgressBar ) ); 
            fRetval |= !( this.UserDisplayText.Equal( obj.UserDisplayText ) ); 
            fRetval |= !( this.UserDisplayAnimation.Equal( obj.UserDisplayAnimation ) ); 
            fRetval |= ( this.UserStallScreen != obj.UserStallScreen );
            return !fRetval;
        }
    }
}
