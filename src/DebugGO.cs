/*
 * Debug helper that stores itself in a static instance on Awake. Each frame the P key goes down,
 * it logs the Gregorian week-of-year of four fixed dates, using the first-full-week rule with
 * Sunday as the first day.
 */
using UnityEngine;
using System.Globalization;
using System;

public class DebugGO : MonoBehaviour
{
    public tk2dTextMesh textmesh;
    /// <summary>
    /// Set in Awake, so with several DebugGO objects the last one to wake is the one kept.
    /// </summary>
    public static DebugGO instance { get; set; }

    private void Awake()
    {
        instance = this;
    }

	// Use this for initialization
	void Start ()
    {	
	}
	
	// Update is called once per frame
	void Update ()
    {
        if (Input.GetKeyDown(KeyCode.P))
        {
            // Under FirstFullWeek, days before a year's first full Sunday-started week count in
            // the previous year's last week, so early-year dates can report week 52 or 53.
            CalendarWeekRule calendarWeekRule = CalendarWeekRule.FirstFullWeek; 
            DayOfWeek firstDayOfWeek = DayOfWeek.Sunday;
            Calendar calendar = new GregorianCalendar();

            DateTime date1 = new DateTime(2014, 12, 31);
            DateTime date2 = new DateTime(2015, 1, 1);
            DateTime date3 = new DateTime(2015, 1, 3);
            DateTime date4 = new DateTime(2015, 1, 4);

            int week1 = calendar.GetWeekOfYear(date1, calendarWeekRule, firstDayOfWeek);
            int week2 = calendar.GetWeekOfYear(date2, calendarWeekRule, firstDayOfWeek);
            int week3 = calendar.GetWeekOfYear(date3, calendarWeekRule, firstDayOfWeek);
            int week4 = calendar.GetWeekOfYear(date4, calendarWeekRule, firstDayOfWeek);
            Debug.Log("Week of year = " + week1 + " " + week2 + " " + week3 + " " + week4);
        }
	}
}
