/*
 * Holds display layout settings: rectangles, a progress bar, text screens and animation file
 * names, all as plain mutable objects. Each type has a default constructor, a copy constructor
 * that builds new nested objects instead of sharing them, and an Equal method that compares field
 * by field. T2DisplaySettings sits on top and passes copying and comparison down through
 * ProgressBar, DisplayText, StallScreen and DisplayFrame. A copy can therefore be edited and later
 * compared with its source to tell whether anything changed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace VELSATO.Printer
{
    /// <summary>
    /// position description for display area
    /// </summary>
    public class DisplayFrame
    {
        public int X;
        public int Y;
        public int Width;
        public int Height;

        /// <summary>
        /// Defaults to a 480 by 272 rectangle at the origin.
        /// </summary>
        public DisplayFrame()
        {
            X = 0;
            Y = 0;
            Width = 480;
            Height = 272;
        }

        /// <summary>
        /// Copies all four fields; src must not be null.
        /// </summary>
        public DisplayFrame( DisplayFrame src )
        {
            X = src.X;
            Y = src.Y;
            Width = src.Width;
            Height = src.Height;
        }

        /// <summary>
        /// Sets ok whenever a field differs and returns its negation, so true means all four fields
        /// match; obj must not be null. For example, (0,0,480,272) against (0,0,480,270) sets ok on
        /// Height and returns false.
        /// </summary>
        public bool Equal( DisplayFrame obj )
        {
            bool ok = false;
            ok |= ( X != obj.X );
            ok |= ( Y != obj.Y );
            ok |= ( Width != obj.Width );
            ok |= ( Height != obj.Height );

            return !ok;
        }
    }

    /// <summary>
    /// progress bar
    /// </summary>
    public class ProgressBar
    {
        /// <summary>
        /// The copy constructor replaces this with a new frame object, so edits to a copy never
        /// reach the source.
        /// </summary>
        public DisplayFrame ProgressBarFrame;
        public string ProgressBarBorder;
        public int ProgressBarBorderPixels;
        public string ProgressBarFill;

        public ProgressBar()
        {
            ProgressBarFrame = new DisplayFrame();
            // Colors are kept as strings and compared with string inequality, so the same color
            // written in different letter case counts as different.
            ProgressBarBorder = "000000";
            ProgressBarFill = "999999";
            ProgressBarBorderPixels = 2;
        }

        public ProgressBar( ProgressBar src )
        {
            ProgressBarFrame = new DisplayFrame( src.ProgressBarFrame );
            ProgressBarBorder = src.ProgressBarBorder;
            ProgressBarFill = src.ProgressBarFill;
            ProgressBarBorderPixels = src.ProgressBarBorderPixels;
        }

        /// <summary>
        /// Uses the same set-then-negate pattern as DisplayFrame.Equal and compares the frame
        /// through its own Equal.
        /// </summary>
        public bool Equal( ProgressBar obj )
        {
            bool ok = false;
            ok |= !ProgressBarFrame.Equal( obj.ProgressBarFrame );
            ok |= ProgressBarBorder != obj.ProgressBarBorder;
            ok |= ProgressBarFill != obj.ProgressBarFill;
            ok |= ( ProgressBarBorderPixels != obj.ProgressBarBorderPixels );

            return !ok;
        }
    }

    /// <summary>
    /// static screens
    /// </summary>
    public class StallScreen
    {
        public string StallReason;
        public DisplayFrame PositionFrame;
        public string Color;
        public string BgColor;
        public string Text;

        public StallScreen()
        {
            StallReason = "";
            PositionFrame = new DisplayFrame();
            Color = "000000";
            BgColor = "000000";
            Text = "";
        }

        public StallScreen( StallScreen src )
        {
            StallReason = src.StallReason;
            PositionFrame = new DisplayFrame( src.PositionFrame );
            Color = src.Color;
            BgColor = src.BgColor;
            Text = src.Text;
        }

        /// <summary>
        /// Every field takes part, including StallReason and Text; an empty string and a null
        /// string compare as different.
        /// </summary>
        public bool Equal( StallScreen obj )
        {
            bool ok = false;
            ok |= StallReason != obj.StallReason;
            ok |= !PositionFrame.Equal( obj.PositionFrame );
            ok |= Color != obj.Color;
            ok |= BgColor != obj.BgColor;
            ok |= Text != obj.Text;

            return !ok;
        }
    }

    /// <summary>
    /// text field
    /// </summary>
    public class DisplayText
    {
        public int LineDistance;
        /// <summary>
        /// Order matters, because Equal compares items position by position.
        /// </summary>
        public List<StallScreen> UserStallScreen;

        public DisplayText()
        {
            LineDistance = 30; 
            UserStallScreen = new List<StallScreen>();
        }

        /// <summary>
        /// Copies each StallScreen with its own copy constructor, giving a deep copy of the list.
        /// </summary>
        public DisplayText( DisplayText src )
        {
            LineDistance = src.LineDistance;
            UserStallScreen = new List<StallScreen>();

            // An exception while copying is caught and ignored, which leaves whatever items were
            // added before it.
            try {
                foreach ( StallScreen item in src.UserStallScreen ) {
                    UserStallScreen.Add( new StallScreen( item ) );
                }
            } catch
            {
            }
        }

        public bool Equal( DisplayText obj )
        {
            bool ok = false;
            ok |= ( LineDistance != obj.LineDistance );
            // Comparing the counts first keeps the loop from indexing past the end of the shorter
            // list; when the counts differ, the items are not examined.
            ok |= ( UserStallScreen.Count != obj.UserStallScreen.Count );
            if ( ok == false ) {
                for ( int i = 0; i < UserStallScreen.Count; i++ ) {
                    ok |= !UserStallScreen[i].Equal( obj.UserStallScreen[i] );
                }
            }

            return !ok;
        }
    }

    /// <summary>
    /// animation
    /// </summary>
    public class DisplayAnimation
    {
        public string File01;
        public string File02;
        public string File03;

        public DisplayAnimation()
        {
            File01 = "";
            File02 = "";
            File03 = "";
        }

        public DisplayAnimation( DisplayAnimation src )
        {
            File01 = src.File01;
            File02 = src.File02;
            File03 = src.File03;
        }

        public bool Equal( DisplayAnimation obj )
        {
            bool ok = false;
            ok |= File01 != obj.File01;
            ok |= File02 != obj.File02;
            ok |= File03 != obj.File03;

            return !ok;
        }
    }

    /// <summary>
    /// Display description for T2
    /// </summary>
    public class T2DisplaySettings
    {
        public ProgressBar UserProgressBar;
        public DisplayText UserDisplayText;
        public DisplayAnimation UserDisplayAnimation;
        /// <summary>
        /// A single string, separate from the list of StallScreen items held in UserDisplayText.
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
        /// Rebuilds each nested object through its own copy constructor; strings are immutable, so
        /// sharing them needs no copy.
        /// </summary>
        public T2DisplaySettings( T2DisplaySettings src )
        {
            UserProgressBar = new ProgressBar( src.UserProgressBar );
            UserDisplayText = new DisplayText( src.UserDisplayText );
            UserDisplayAnimation = new DisplayAnimation( src.UserDisplayAnimation );
            UserStallScreen = src.UserStallScreen;
        }

        /// <summary>
        /// True only when every nested Equal returns true and the stall screen strings match.
        /// </summary>
        public bool Equal( T2DisplaySettings obj )
        {
            bool ok = false;
            ok |= !UserProgressBar.Equal( obj.UserProgressBar );
            ok |= !UserDisplayText.Equal( obj.UserDisplayText );
            ok |= !UserDisplayAnimation.Equal( obj.UserDisplayAnimation );
            ok |= UserStallScreen != obj.UserStallScreen;

            return !ok;
        }
    }
}
