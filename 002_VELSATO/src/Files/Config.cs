/*
 * Holds the in-memory settings for the fragments placed on a print layout: a name, position and
 * SourceDB flag shared by all, text with printer-specific sizing, and images with a file, rotation
 * and size. BasicFragment keeps the shared fields protected so subclasses can set them directly.
 * BasicTextFragment and BasicImageFragmet build on it, and the printer-specific classes (Smart,
 * Easy Card Printer, CXone, Mars) add only their own sizing fields. Each class is a holder of
 * get/set properties with a parameterless constructor; apart from ToString, the only logic is
 * assigning default values.
 */
using System;

namespace VELSATO.Files
{
    //basic fragment class for the config file fragment. contains the c# variables
    //only for "live" stuff. all "non-live" stuff, that is only used when hashing + xml writing
    // is indeed unsorted and unsorting

    //changes in this class will always require udpate of HashFilesSavedInDB
    public class BasicFragment
    {
        // base config fragment values
        protected string _Name;
        /// <summary>
        /// Positions are unsigned, so a negative coordinate can't be stored; BasicFragment leaves
        /// both at 0, while BasicImageFragmet moves them to 1.
        /// </summary>
        protected UInt32 _XPos;
        protected UInt32 _YPos;
        protected bool _SourceDB;
        /// <summary>
        /// The Std_ constants are the defaults the constructors assign; being const, their values
        /// are compiled into any code that reads them.
        /// </summary>
        public const string Std_FragmentName = "";
        public const bool Std_SourceDB = false;

        /// <summary>
        /// Sets only the name and SourceDB; XPos and YPos keep the uint default of 0. This runs
        /// before every subclass constructor, so a subclass can overwrite these defaults, as
        /// BasicImageFragmet does with the position.
        /// </summary>
        public BasicFragment()
        {
            _Name = BasicFragment.Std_FragmentName;
            _SourceDB = BasicFragment.Std_SourceDB;
        }
        /// <summary>
        /// Returns the fragment name, so wherever a fragment is formatted as text it shows as its
        /// name; a new fragment gives an empty string.
        /// </summary>
        public override string ToString()
        {
            return _Name;
        }

        //properties
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                _Name = value;
            }
        }
        public UInt32 XPos
        {
            get
            {
                return _XPos;
            }
            set
            {
                _XPos = value;
            }
        }
        public UInt32 YPos
        {
            get
            {
                return _YPos;
            }
            set
            {
                _YPos = value;
            }
        }
        public bool SourceDB
        {
            get
            {
                return _SourceDB;
            }
            set
            {
                _SourceDB = value;
            }
        }
    }

    //variables for text fragment (=optional text string)
    public class BasicTextFragment : BasicFragment
    {
        public const string Std_TextFragmentFixText = "";

        private string _FixText;
        private bool _Landscape;
        private bool _Rotate180Degrees;

        private string _PrintCondition;

        /// <summary>
        /// Starts with empty fix text and an empty print condition; Landscape and Rotate180Degrees
        /// are not set here and stay false.
        /// </summary>
        public BasicTextFragment()
        {
            _FixText = BasicTextFragment.Std_TextFragmentFixText;
            _PrintCondition = "";
        }

        //properties
        public string FixText
        {
            get
            {
                return _FixText;
            }
            set
            {
                _FixText = value;
            }
        }
        public bool Landscape
        {
            get
            {
                return _Landscape;
            }
            set
            {
                _Landscape = value;
            }
        }
        public bool Rotate180Degrees
        {
            get
            {
                return _Rotate180Degrees;
            }
            set
            {
                _Rotate180Degrees = value;
            }
        }
        public string PrintCondition
        {
            get
            {
                return _PrintCondition;
            }
            set
            {
                _PrintCondition = value;
            }
        }
    }



    //text fragment (=optional text string) for Smart
    public class SmartTextFragment : BasicTextFragment
    {
        /// <summary>
        /// The constructor leaves the font size unset, so it keeps the default value of
        /// Printer.PrinterFonts until assigned.
        /// </summary>
        private Printer.PrinterFonts _FontSize;

        public SmartTextFragment()
        {
        }

        //properties
        public Printer.PrinterFonts FontSize
        {
            get
            {
                return _FontSize;
            }
            set
            {
                _FontSize = value;
            }
        }
    }

    //text fragment (=optional text string) for Easy Card Printer
    public class EasyPrinterTextFragment : BasicTextFragment
    {
        private Printer.PrinterFonts _FontSize;

        public EasyPrinterTextFragment()
        {
        }

        //properties
        public Printer.PrinterFonts FontSize
        {
            get
            {
                return _FontSize;
            }
            set
            {
                _FontSize = value;
            }
        }
    }



    //text fragment (=optional text string) for CXone
    public class CXoneTextFragment : BasicTextFragment
    {
        /// <summary>
        /// Same field as in SmartTextFragment and EasyPrinterTextFragment, but the three classes
        /// are separate types and no shared base holds the font size.
        /// </summary>
        private Printer.PrinterFonts _FontSize;

        public CXoneTextFragment()
        {
        }


        //properties
        public VELSATO.Printer.PrinterFonts FontSize
        {
            get
            {
                return _FontSize;
            }
            set
            {
                _FontSize = value;
            }
        }
    }

    //text fragment (=optional text string) for Mars
    public class MarsTextFragment : BasicTextFragment
    {
        /// <summary>
        /// Instead of a font size, Mars text is sized by an X zoom, a Y zoom and a pitch, all
        /// unsigned and left at 0 by the constructor.
        /// </summary>
        private UInt32 _TextXZoom;
        private UInt32 _TextYZoom;
        private UInt32 _TextPitch;

        public MarsTextFragment()
        {
        }

        //properties
        public UInt32 TextXZoom
        {
            get
            {
                return _TextXZoom;
            }
            set
            {
                _TextXZoom = value;
            }
        }
        public UInt32 TextYZoom
        {
            get
            {
                return _TextYZoom;
            }
            set
            {
                _TextYZoom = value;
            }
        }
        public UInt32 TextPitch
        {
            get
            {
                return _TextPitch;
            }
            set
            {
                _TextPitch = value;
            }
        }
    }

    //basic image fragment
    public class BasicImageFragmet : BasicFragment
    {
        //changes must be reflected in "HashFilesSavedInDB" and config copy operators
        private string _Filename;
        /// <summary>
        /// RotateFlipType is the System.Drawing enum that Image.RotateFlip takes, so one value can
        /// describe a quarter turn, a mirror, or both.
        /// </summary>
        private System.Drawing.RotateFlipType _Rotation;
        private UInt32 _Width;
        private UInt32 _Height;

        /// <summary>
        /// The base constructor runs first and sets the name and SourceDB; this one then overrides
        /// the base position from 0,0 to 1,1, gives a 5 by 5 size, an empty filename and no
        /// rotation or flip.
        /// </summary>
        public BasicImageFragmet()
        {
            _Filename = "";
            _Rotation = System.Drawing.RotateFlipType.RotateNoneFlipNone;
            _XPos = 1;
            _YPos = 1;
            _Width = 5;
            _Height = 5;
        }

        //properties
        public string Filename
        {
            get
            {
                return _Filename;
            }
            set
            {
                _Filename = value;
            }
        }
        public System.Drawing.RotateFlipType Rotation
        {
            get
            {
                return _Rotation;
            }
            set
            {
                _Rotation = value;
            }
        }
        public UInt32 Width
        {
            get
            {
                return _Width;
            }
            set
            {
                _Width = value;
            }
        }
        public UInt32 Height
        {
            get
            {
                return _Height;
            }
            set
            {
                _Height = value;
            }
        }
    }

    //image fragment for the Easy Card Printer
    public class EasyPrinterImageFragmet : BasicImageFragmet
    {
        /// <summary>
        /// Adds nothing to BasicImageFragmet; it only gives the Easy Card Printer its own image
        /// type.
        /// </summary>
        public EasyPrinterImageFragmet()
        {
            
        }
    }
}
