/*
 * Computes the calendar week and the weekday (Monday = 1) of a date by arithmetic, putting each
 * week in the year that holds its Thursday. SetDate does the whole computation and caches the
 * results behind a set flag. The parameterless getters return -1 until SetDate has run, and the
 * overloads that take a date call SetDate first, replacing the cached date.
 */
namespace VELSATO
{
	/// <summary>
	/// Klasse zur Ermittlung von eventuellen Zusatzinformationen für ein bestimmtes Datum
    /// z.B. der Kalenderwoche o.ä.
	/// </summary>
	public class DateInfo
	{
		private int m_iYear;		
		private int m_iMonth;		
		private int	m_iDay;			
		private int	m_iWeekNumber;	
		private int	m_iWeekday;		
		private bool m_bfSet;

        // --------
        // Konstruktor
        // --------
        public DateInfo()
        {
            m_iYear = 0;
            m_iMonth = 0;
            m_iDay = 0;
            m_iWeekNumber = 0;
            m_iWeekday = 0;
            m_bfSet = false;
        }

        // ---------
        // Datum setzen
        // ---------
        public void SetDate(int iYear, int iMonth, int iDay)
        {
            int dayofyear = 0;
            int w1 = 0;
            int w2 = 0;
            int w3 = 0;
            int day_1 = 0;
            int day = 0;
            int day_standard = 0;
            int ret_week = 0;
            int work_year = 0;
            int year_workday = 0;
            int ret_profw_week = 0;
            bool lastyear_leapday = false;
            bool thisyear_leapday = false;
            // Days before each month in a common year; an iMonth outside 1..12 throws
            // IndexOutOfRangeException.
            int[] monthcounter = { 0, 31, 59, 90, 120, 151, 181, 212, 243, 273, 304, 334 };

            work_year = iYear;

            //Schaltjahre ermitteln
            if ((iYear % 4) == 0)
            {
                thisyear_leapday = true;
            }
            else
            {
                thisyear_leapday = false;
            }
            // Every year divisible by 4 counts as a leap year here; the previous year's flag
            // decides whether a Saturday 1 January follows a 53-week year.
            if (((iYear - 1) % 4) == 0)
            {
                lastyear_leapday = true;
            }
            else
            {
                lastyear_leapday = false;
            }

            // Tag im Jahr
            dayofyear = iDay + monthcounter[(iMonth) - 1];

            //when yearday enterd and this year is leap year, increase yearday
            if (thisyear_leapday && iMonth > 2)
            {
                dayofyear++;
            }

            // calculate weekday (monday==1)
            w1 = (iYear - 1) % 100;
            w2 = ((iYear - 1) - w1);
            w3 = w1 + (w1 / 4);
            // day_1 is the weekday of 1 January, built from the century and the year-in-century of
            // the previous year. For 2024: w1 = 23, w3 = 28 and 20 % 4 = 0, so day_1 = 1 + 28 % 7
            // = 1, a Monday.
            day_1 = 1 + ((((w2 / 100) % 4) * 5 + (w3)) % 7);
            day = dayofyear + (day_1 - 1);
            // Shifts day_1 by dayofyear - 1: 15 March 2024 is day 15 + 59 + 1 = 75, giving 1 + 74
            // % 7 = 5, a Friday.
            day_standard = 1 + ((day - 1) % 7);

            //Ermittlung anhand des Datums
            if (dayofyear <= (8 - day_1))
            {
                // Days up to the first Sunday belong to the previous year when 1 January is a
                // Friday, Saturday or Sunday. That year has 53 weeks if 1 January is a Friday, or
                // a Saturday after a leap year; 1 January 2021 (day_1 = 5) is therefore week 53.
                if (day_1 > 4)
                {
                    work_year = (iYear - 1);
                    if ((day_1 == 5) || ((day_1 == 6) && (lastyear_leapday != false)))
                    {
                        ret_week = 53;
                    }
                    else
                    {
                        ret_week = 52;
                    }

                }
            }

            // Wenn das Datum nicht im Vorjahr liegt
            if (work_year == iYear)
            {
                // Anzahl der Tage im Jahr
                if (thisyear_leapday)
                {
                    year_workday = 366;
                }
                else
                {
                    year_workday = 365;
                }

                // Late December days go to week 1 of the next year when the rest of their week
                // holds its Thursday: 31 December 2024 is a Tuesday (2), and 366 - 366 = 0 < 4 -
                // 2.
                if ((year_workday - dayofyear) < (4 - day_standard))
                {
                    //die KW ist das Jahr weiter, Woche 1
                    work_year = (iYear + 1);
                    ret_week = 1;
                }
            }

            // Counts the days from the Monday of 1 January's week to the Sunday of the date's
            // week, always a multiple of 7. For 15 March 2024 that is 75 + 2 + 0 = 77, week 11. A
            // first week that belongs to the previous year is taken off again below.
            if (work_year == iYear)
            {
                // Anzahl Tage
                w1 = (dayofyear + (7 - day_standard) + (day_1 - 1));

                //Anzahl Wochen
                ret_week = w1 / 7;
                if (day_1 > 4)
                {
                    ret_week--;
                }
            }

            //save GetWeek-datas to module-vars
            m_iYear = iYear;
            m_iMonth = iMonth;
            m_iDay = iDay;
            m_iWeekNumber = ret_week;
            m_iWeekday = day_standard;
            m_bfSet = true;
        }

        // ---------
        // set und get
        // ---------
        public int GetWeeknumber()
        {
            if (m_bfSet)
                return m_iWeekNumber;
            else return -1;
        }

        public int GetWeeknumber(int iYear, int iMonth, int iDay)
        {
            SetDate(iYear, iMonth, iDay);
            return GetWeeknumber();
        }

        public int GetWeekday()
        {
            if (m_bfSet)
                return m_iWeekday;
            else return -1;
        }

        public int GetWeekday(int iYear, int iMonth, int iDay)
        {
            SetDate(iYear, iMonth, iDay);
            return GetWeekday();
        }
	}
}
