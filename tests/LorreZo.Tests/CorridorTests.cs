/*
 * Checks the corridor LISP functions against "{Main Corridor}" in the drawing the
 * CivilDrawingTests base class prepares: the baseline list, a baseline's data looked up by listed
 * name, and the section points at a station. Results are compared as printed LISP text, with
 * Expect applied to the longer expected strings.
 */
using Xunit;

namespace LorreZo.Tests
{
    public class CorridorTests : CivilDrawingTests
    {
        [Fact]
        public void BaselineListNamesUnnamedBaselinesNoNameN()
        {
            // The second baseline has no name of its own and is listed as "No Name 1", which the
            // data lookup below accepts as its name.
            Assert.Equal("(\"BL1\" \"No Name 1\")", Lisp("(smGetCorridorBaselineList \"{Main Corridor}\")"));
        }

        [Fact]
        public void BaselineDataIsFoundByNameAndByTheNoNameNameTheListGives()
        {
            Assert.Equal(Expect("(\"Main St\" \"*Siteless*\" \"{Main St}\" \"Main St FG\" \"{Main St FG}\" (0.0 50.0 100.0) (\"Crown\" \"ETW\" \"ETW_Sub\") nil)"),
                Lisp("(smGetCorridorBaselineData \"{Main Corridor}\" \"BL1\")"));
            Assert.StartsWith(Expect("(\"Main St\" \"*Siteless*\" \"{Main St}\" \"Main St FG\" \"{Main St FG}\" (100.0 150.0 200.0)"),
                Lisp("(smGetCorridorBaselineData \"{Main Corridor}\" \"No Name 1\")"));
            Assert.Equal("nil", Lisp("(smGetCorridorBaselineData \"{Main Corridor}\" \"BL2\")"));
        }

        [Fact]
        public void SOEatStaGivesThePointsOfTheCodedLinksSortedByOffset()
        {
            // Two link codes and no point-code filter return three points ordered by offset -3.5,
            // 0.0, 3.5, while '("Crown") narrows the result to the one point at offset 0.0.
            Assert.Equal("(50.0 ((50.0 -3.5 100.93) (50.0 0.0 101.0) (50.0 3.5 100.93)))", Lisp("(smSOEatSta \"{Main Corridor}\" \"BL1\" 50.0 '(\"Top\" \"Pave\") nil)"));
            Assert.Equal("(50.0 ((50.0 0.0 101.0)))", Lisp("(smSOEatSta \"{Main Corridor}\" \"BL1\" 50.0 '(\"Top\") '(\"Crown\"))"));
            Assert.Equal("(150.0 ((150.0 -3.5 102.5)))", Lisp("(smSOEatSta \"{Main Corridor}\" \"No Name 1\" 150.0 '(\"Datum\") nil)"));
            // A nil code list gives nil, not an empty point list.
            Assert.Equal("nil", Lisp("(smSOEatSta \"{Main Corridor}\" \"BL1\" 50.0 nil nil)"));
        }
    }
}
