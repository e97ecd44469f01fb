using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.DatabaseServices;
using Xunit;

namespace LorreZo.Tests
{
    public class PipeNetworkTests : CivilDrawingTests
    {
        [Fact]
        public void PipeDataHasStartStationAndOffsetAndInvertAndTopFromTheHeights()
        {
            Assert.Equal(Expect("(\"Pipe-1\" \"Box culvert\" \"Storm\" \"600 x 1200 Box\" \"Concrete\" 1.2 20.0 -5.0 80.0 -5.0 0.05 60.0 60.003 58.65 58.6529 -0.01 " +
                "(20.0 5.0) (80.0 5.0) (0.0 0.0) 95.35 95.0 94.7 94.75 94.4 94.1 0.0 0.0 0.0 \"MH-1\" \"{MH-1}\" \"MH-2\" \"{MH-2}\")"), Lisp("(smGetPipeData \"{Pipe-1}\")"));
            // Pipe-2 is a quarter circle of radius 20 about (80 25). Its length is 10 pi =
            // 31.4159, and its 0.4 fall over that length gives a slope of -0.0127324.
            Assert.Equal(Expect("(\"Pipe-2\" \"\" \"Storm\" \"450 dia\" \"PVC\" 0.45 -99999.0 -99999.0 -99999.0 -99999.0 0.05 31.4159 31.4185 30.6659 30.6684 -0.0127324 " +
                "(80.0 5.0) (100.0 25.0) (80.0 25.0) 94.675 94.4 94.175 94.275 94.0 93.775 20.0 4.71239 6.28319 \"MH-2\" \"{MH-2}\" \"\" \"\")"), Lisp("(smGetPipeData \"{Pipe-2}\")"));
            // A number in place of a handle string gives nil.
            Assert.Equal("nil", Lisp("(smGetPipeData 27)"));
        }

        [Fact]
        public void StructureDataListsConnectedPipesWithTheirInvertsBelowTheRim()
        {
            Assert.Equal(Expect("(\"MH-2\" \"Chamber\" \"Storm\" \"1500 x 2000\" \"Concrete\" 1.5 -99999.0 -99999.0 101.5 93.0 0.2 0.15 (80.0 5.0) " +
                "((\"Pipe-1\" \"{Pipe-1}\" 94.1 0.05 (80.0 5.0)) (\"Pipe-2\" \"{Pipe-2}\" 94.175 0.05 (80.0 5.0))) 2.0 0.5 \"Box\")"), Lisp("(smGetStructureData \"{MH-2}\")"));
            Assert.EndsWith(Expect("20.0 -5.0 100.5 94.0 0.15 0.1 (20.0 5.0) ((\"Pipe-1\" \"{Pipe-1}\" 94.7 0.05 (20.0 5.0))) 1.2 0.0 \"Cylinder\")"), Lisp("(smGetStructureData \"{MH-1}\")"));
        }

        [Fact]
        public void PipeElevAtGivesTheFiveLevelsAtTheNearestPointOfAStraightOrCurvedPipe()
        {
            // (50 8) is nearest the middle of Pipe-1. The middle level, 94.7, is halfway between
            // the centre levels 95.0 and 94.4, and the other levels lie 0.3 and 0.35 either side
            // of it.
            Assert.Equal("(95.05 95.0 94.7 94.4 94.35)", Lisp("(smGetPipeElevAt \"{Pipe-1}\" 50.0 8.0)"));
            Assert.Equal("(94.475 94.425 94.2 93.975 93.925)", Lisp("(smGetPipeElevAt \"{Pipe-2}\" 95.0 10.0)"));
        }

        [Fact]
        public void PipeNearNamesTheNearerEndInPlanOrInAProfileView()
        {
            Assert.Equal("\"start\"", Lisp("(smGetPipeNear \"{Pipe-1}\" '(25.0 5.0))"));
            Assert.Equal("\"end\"", Lisp("(smGetPipeNear \"{Pipe-1}\" '(70.0 5.0 0.0))"));
            // A profile-view part is measured in the view's own drawing window. A point outside
            // every view gives nil.
            Assert.Equal("\"end\"", Lisp("(smGetPipeNear \"{PV Pipe-1}\" '(75.0 -255.0))"));
            Assert.Equal("nil", Lisp("(smGetPipeNear \"{PV Pipe-1}\" '(75.0 0.0))"));
        }

        [Fact]
        public void PartProfielViewNameIsTheViewWhoseWindowHoldsThePoint()
        {
            Assert.Equal("\"PV-1\"", Lisp("(smGetPartProfielViewName \"{PV Pipe-1}\" '(30.0 -260.0))"));
            Assert.Equal("nil", Lisp("(smGetPartProfielViewName \"{PV Pipe-1}\" '(30.0 0.0))"));
        }

        [Fact]
        public void SetPipeElevMovesBothEnds()
        {
            Assert.Equal("T", Lisp("(smSetPipeElev \"{Pipe-1}\" 95.5 94.9)"));
            var pipe = Open<Pipe>("Pipe-1");
            Assert.Equal(new Point3d(20, 5, 95.5), pipe.StartPoint);
            Assert.Equal(new Point3d(80, 5, 94.9), pipe.EndPoint);
        }

        [Fact]
        public void PipeStructureUpdateResizesBothStructuresByDepthAndKeepsTheirSumpControl()
        {
            Lisp("(smSetPipeElev \"{Pipe-1}\" 95.5 94.9)");
            Assert.Equal("T", Lisp("(smPipeStructureUpdate \"{Pipe-1}\")"));
            Assert.Equal(94.7, Open<Structure>("MH-1").SumpElevation, 9);
            Assert.Equal(94.175, Open<Structure>("MH-2").SumpElevation, 9);
            // The update changes sump levels but keeps MH-2's sump control by elevation.
            Assert.Equal(StructureControlSumpType.ByElevation, Open<Structure>("MH-2").ControlSumpBy);
        }

        [Fact]
        public void NetworkNameOfEveryKindOfPart()
        {
            foreach (string part in new[] { "Pipe-1", "MH-1", "PV Pipe-1" }) Assert.Equal("\"Storm\"", Lisp("(smGetNetworkName \"{" + part + "}\")"));
            foreach (string part in new[] { "PP-1", "Tee-1", "Valve-1", "PV PP-1" }) Assert.Equal("\"Water\"", Lisp("(smGetNetworkName \"{" + part + "}\")"));
            // An object that is not a network part gives an empty string rather than nil.
            Assert.Equal("\"\"", Lisp("(smGetNetworkName \"{Main St}\")"));
        }

        [Fact]
        public void SetPointGroupsPutsAllTheNamedGroupsFirstInTheDrawOrder()
        {
            Assert.Equal("(\"A\" \"B\" \"C\" \"D\")", Lisp("(smGetPointGroups)"));
            // The unknown group "X" is reported and skipped. The named groups come first in the
            // order given, and the rest keep their order after them.
            Assert.Equal("T", Lisp("(smSetPointGroups '(\"D\" \"X\" \"B\"))"));
            Assert.Contains("Point Group <X> not found.", Host.Output);
            Assert.Equal("(\"D\" \"B\" \"A\" \"C\")", Lisp("(smGetPointGroups)"));
            // Given an argument, the call gives nil.
            Assert.Equal("nil", Lisp("(smGetPointGroups \"A\")"));
        }

        [Fact]
        public void PressurePipeDataOfAStraightAndACurvedPipe()
        {
            Assert.Equal(Expect("(\"PP-1\" \"Main\" \"Water\" \"PVC\" 0.2 0.22 0.01 50.0 50.01 -0.02 (0.0 50.0) (50.0 50.0) (0.0 0.0) 99.11 99.0 98.9 98.11 98.0 97.9 0.0 0.0 0.0 " +
                "\"Tee-1\" \"{Tee-1}\" \"Bend-1\" \"{Bend-1}\")"), Lisp("(smGetPPipeData \"{PP-1}\")"));
            // PP-2 is a quarter circle of radius 20 about (50 70). Its length is 10 pi = 31.4159,
            // and a 0.5 fall over that length gives -0.0159155.
            Assert.Equal(Expect("(\"PP-2\" \"\" \"Water\" \"PVC\" 0.2 0.22 0.01 31.4159 31.4199 -0.0159155 (50.0 50.0) (70.0 70.0) (50.0 70.0) 98.11 98.0 97.9 97.61 97.5 97.4 20.0 4.71239 0.0 " +
                "\"Bend-1\" \"{Bend-1}\" \"\" \"\")"), Lisp("(smGetPPipeData \"{PP-2}\")"));
        }

        [Fact]
        public void PressurePipeElevAtFollowsTheSlopeAlongAStraightOrCurvedPipe()
        {
            Assert.Equal("(98.61 98.6 98.5 98.4 98.39)", Lisp("(smGetPPipeElevAt \"{PP-1}\" 25.0 52.0)"));
            // This point is 20 from (50 70) at 45 degrees, halfway round the arc, so the centre
            // level is (98.0 + 97.5) / 2 = 97.75.
            Assert.Equal("(97.86 97.85 97.75 97.65 97.64)", Lisp("(smGetPPipeElevAt \"{PP-2}\" 64.1421356 55.8578644)"));
        }

        [Fact]
        public void SetPressurePipeElevMovesBothEnds()
        {
            Assert.Equal("T", Lisp("(smSetPPipeElev \"{PP-1}\" 99.5 98.5)"));
            // After the move the halfway centre level is (99.5 + 98.5) / 2 = 99.0.
            Assert.Equal("(99.11 99.1 99.0 98.9 98.89)", Lisp("(smGetPPipeElevAt \"{PP-1}\" 25.0 52.0)"));
        }

        [Fact]
        public void PressurePipeNameDescRenamesTheModelPartOfAProfileViewPart()
        {
            Assert.Equal("T", Lisp("(smGetPPipeNameDesc \"{PV PP-1}\" \"PP-1A\" \"Main line\")"));
            Assert.Equal("PP-1A", Open<PressurePipe>("PP-1").Name);
            Assert.Equal("Main line", Open<PressurePipe>("PP-1").Description);
            // A model part, as opposed to its profile-view part, gives nil.
            Assert.Equal("nil", Lisp("(smGetPPipeNameDesc \"{PP-1}\" \"PP-1B\" \"\")"));
        }
    }
}
