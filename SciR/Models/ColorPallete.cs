/*
 * Supplies random colours from a fixed set of eleven hex strings. Every instance adds all eleven
 * to a shared static list, so the list grows with each new instance. GetRandomColor draws from
 * that list.
 */
using System;
using System.Collections.Generic;

namespace SciR.Models
{
    public class ColorPallete
    {
        
        public string Color1 = "#90CAF9";
        public string Color2 = "#BB86FC";
        public string Color3 = "#FFA726";
        public string Color4 = "#03DAC5";
        public string Color5 = "#EC407A";
        public string Color6 = "#5C6BC0";
        public string Color7 = "#26A69A";
        public string Color8 = "#EF5350";
        public string Color9 = "#D4E157";
        public string Color10 = "#8D6E63";
        public string Color11 = "#BDBDBD";
        public static List<string> Colors = new List<string>();
        public ColorPallete()
        {
            Colors.Add(Color1);
            Colors.Add(Color2);
            Colors.Add(Color3);
            Colors.Add(Color4);
            Colors.Add(Color5);
            Colors.Add(Color6);
            Colors.Add(Color7);
            Colors.Add(Color8);
            Colors.Add(Color9);
            Colors.Add(Color10);
            Colors.Add(Color11);
        }
        /// <summary>
        /// Random.Next(n) returns 0 to n-1. If no instance was ever built, the list is empty and
        /// the index lookup throws ArgumentOutOfRangeException.
        /// </summary>
        public string GetRandomColor()
        {
            Random randomNum = new Random();
            int index = randomNum.Next(Colors.Count);
            return Colors[index];

        }




    }
}
