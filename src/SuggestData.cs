/*
 * Holds a suggestion's title and content as two settable strings.
 */
using System;

namespace BraroVel
{
    public class SuggestData
    {
        public String title { get; set; }
        public String content { get; set; }
    }
}
