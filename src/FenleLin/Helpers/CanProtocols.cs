/*
 * Assigns one-byte codes to engine controllers, gearbox controllers and peripherals. It then
 * groups those codes into int arrays that record which vehicle functions and which real-time data
 * channels each controller supports. Everything is static. Each group class declares its codes
 * first, and its nested VehicleFunctions and EnableRTdata classes copy those values into arrays
 * when they are first initialized. A controller supports a feature when its code appears in that
 * feature's array within the same group.
 */
namespace FenleLin.Helpers
{
    /// <summary>
    /// Holds only nested static classes, so the empty instance constructor has no state to set up
    /// and every value is reached through the type name.
    /// </summary>
    public class CanProtocols
    {
        public CanProtocols()
        {

        }

        /// <summary>
        /// Engine controller codes run from 0x01 to 0x19 with no gaps or repeats, so each
        /// controller has a distinct code within this group. Powertrain and Peripherals reuse the
        /// same numbers, so a code identifies a device only together with the group it came from.
        /// </summary>
        public static class OEM
        {
            /// <summary>
            /// These fields are static but not readonly. An assignment at run time changes what
            /// later readers see, but the arrays below keep the values copied when their nested
            /// class was first initialized.
            /// </summary>
            public static byte Ford_Mustang_2011 = 0x01;
            public static byte Audi_S3_ME75 = 0x02;
            public static byte Porsche_996_turbo_ME78 = 0x03;
            public static byte BMW_E46_330_MS43 = 0x04;
            public static byte Ford_GT40 = 0x05;
            public static byte Ford_Focus_RS_ME90 = 0x06;
            public static byte GM_Corvette_C6_E38 = 0x07;
            public static byte GM_Corvette_C6_ZR1_E67 = 0x08;
            public static byte GM_Corvette_C7_GDI_E92 = 0x09;
            public static byte Ford_Focus_ST_ME90 = 0x0A;
            public static byte Nissan_350Z = 0x0B;
            public static byte BMW_E90_M3_MSS60 = 0x0C;
            public static byte Nissan_Patrol_TB48 = 0x0D;
            public static byte Lotus_Elise_Exige_2009 = 0x0E;
            public static byte Lotus_Elise_Exige_2007 = 0x0F;
            public static byte Mazda_RX8 = 0x10;
            public static byte BMW_MSS52 = 0x11;
            public static byte BMW_MS42 = 0x12;
            public static byte HONDA_CRZ = 0x13;
            public static byte Suzuki_Jimny_2018 = 0x14;
            public static byte Audi_MED91 = 0x15;
            public static byte Toyota_GT86 = 0x16;
            public static byte Audi_ME711 = 0x17;
            public static byte Volvo_ME701_250k = 0x18;
            public static byte Rotrax_BRP_900T_2020 = 0x19;
            /// <summary>
            /// Each array lists the controllers that support one feature, and each byte code is
            /// widened to int when stored. Ford_GT40, both later Corvette codes, both Lotus codes,
            /// HONDA_CRZ and Rotrax_BRP_900T_2020 appear in none of the OEM arrays.
            /// </summary>
            public static class VehicleFunctions
            {
                public static int[] AC = new int[] { Ford_Mustang_2011, BMW_E46_330_MS43, Ford_Focus_RS_ME90, Ford_Focus_ST_ME90,
                            GM_Corvette_C6_E38, Porsche_996_turbo_ME78, Nissan_350Z, BMW_MSS52, BMW_MS42, BMW_E90_M3_MSS60,
                            Audi_MED91, Toyota_GT86, Audi_ME711, Volvo_ME701_250k};
                public static int[] Traction = new int[] { Ford_Mustang_2011, Audi_S3_ME75, Porsche_996_turbo_ME78, BMW_E46_330_MS43,
                            Ford_Focus_RS_ME90, GM_Corvette_C6_E38, Ford_Focus_ST_ME90, Mazda_RX8, Nissan_350Z, BMW_MSS52,
                            BMW_MS42, BMW_E90_M3_MSS60, Audi_MED91, Toyota_GT86, Audi_ME711, Volvo_ME701_250k};
                /// <summary>
                /// This array differs from the EnableRTdata wheel-speed arrays. It includes
                /// Nissan_Patrol_TB48 and Suzuki_Jimny_2018, which appear in no other array, and it
                /// leaves out Nissan_350Z.
                /// </summary>
                public static int[] WheelSpeed = new int[] { Ford_Mustang_2011, Audi_S3_ME75, Porsche_996_turbo_ME78, BMW_E46_330_MS43,
                            Ford_Focus_RS_ME90, GM_Corvette_C6_E38, Ford_Focus_ST_ME90, Nissan_Patrol_TB48, Mazda_RX8, BMW_MSS52,
                            BMW_MS42, BMW_E90_M3_MSS60, Audi_MED91, Toyota_GT86, Audi_ME711, Suzuki_Jimny_2018, Volvo_ME701_250k};
                public static int[] CruiceControl = new int[] { GM_Corvette_C6_E38, BMW_E46_330_MS43, Porsche_996_turbo_ME78, BMW_MSS52,
                            BMW_MS42, BMW_E90_M3_MSS60, Audi_MED91, Audi_ME711, Volvo_ME701_250k};
                public static int[] FuelFlowCorr = new int[] { Ford_Mustang_2011, GM_Corvette_C6_E38, BMW_E46_330_MS43, BMW_MSS52,
                            BMW_MS42, Audi_S3_ME75, Audi_ME711 };
                public static int[] OEMCANButtons = new int[] { BMW_E46_330_MS43, Porsche_996_turbo_ME78, BMW_MSS52, BMW_MS42, GM_Corvette_C6_E38,
                            BMW_E90_M3_MSS60, Ford_Mustang_2011, Audi_MED91, Toyota_GT86, Audi_ME711, Volvo_ME701_250k  };

                public static int[] TachoRPM = new int[] { Ford_Mustang_2011, Audi_MED91, Toyota_GT86, Audi_ME711, Mazda_RX8, Volvo_ME701_250k };
            }

            /// <summary>
            /// Marks which real-time data channels each controller provides. Every array here
            /// except DriveShaft lists the same sixteen controllers. DriveShaft has fifteen,
            /// without Volvo_ME701_250k.
            /// </summary>
            public static class EnableRTdata
            {
                public static int[] WheelSpeedFront = new int[] { Ford_Mustang_2011, Audi_S3_ME75, Porsche_996_turbo_ME78, BMW_E46_330_MS43,
                            Ford_Focus_RS_ME90, GM_Corvette_C6_E38, Ford_Focus_ST_ME90, Mazda_RX8, Nissan_350Z, BMW_MSS52,
                            BMW_MS42, BMW_E90_M3_MSS60, Audi_MED91, Toyota_GT86, Audi_ME711, Volvo_ME701_250k};
                public static int[] WheelSpeedRear = new int[] { Ford_Mustang_2011, Audi_S3_ME75, Porsche_996_turbo_ME78, BMW_E46_330_MS43,
                            Ford_Focus_RS_ME90, GM_Corvette_C6_E38, Ford_Focus_ST_ME90, Mazda_RX8, Nissan_350Z, BMW_MSS52,
                            BMW_MS42, BMW_E90_M3_MSS60, Audi_MED91, Toyota_GT86, Audi_ME711, Volvo_ME701_250k};
                public static int[] DriveShaft = new int[] { Ford_Mustang_2011, Audi_S3_ME75, Porsche_996_turbo_ME78, BMW_E46_330_MS43,
                            Ford_Focus_RS_ME90, GM_Corvette_C6_E38, Ford_Focus_ST_ME90, Mazda_RX8, Nissan_350Z, BMW_MSS52,
                            BMW_MS42, BMW_E90_M3_MSS60, Audi_MED91, Toyota_GT86, Audi_ME711 };
                public static int[] UndrivenWheelSpeed = new int[] { Ford_Mustang_2011, Audi_S3_ME75, Porsche_996_turbo_ME78, BMW_E46_330_MS43,
                            Ford_Focus_RS_ME90, GM_Corvette_C6_E38, Ford_Focus_ST_ME90, Mazda_RX8, Nissan_350Z, BMW_MSS52,
                            BMW_MS42, BMW_E90_M3_MSS60, Audi_MED91, Toyota_GT86, Audi_ME711, Volvo_ME701_250k };
                public static int[] DrivenWheelSpeed = new int[] { Ford_Mustang_2011, Audi_S3_ME75, Porsche_996_turbo_ME78, BMW_E46_330_MS43,
                            Ford_Focus_RS_ME90, GM_Corvette_C6_E38, Ford_Focus_ST_ME90, Mazda_RX8, Nissan_350Z, BMW_MSS52,
                            BMW_MS42, BMW_E90_M3_MSS60, Audi_MED91, Toyota_GT86, Audi_ME711, Volvo_ME701_250k };
                public static int[] Odometer = new int[] { Ford_Mustang_2011, Audi_S3_ME75, Porsche_996_turbo_ME78, BMW_E46_330_MS43,
                            Ford_Focus_RS_ME90, GM_Corvette_C6_E38, Ford_Focus_ST_ME90, Mazda_RX8, Nissan_350Z, BMW_MSS52,
                            BMW_MS42, BMW_E90_M3_MSS60, Audi_MED91, Toyota_GT86, Audi_ME711, Volvo_ME701_250k };
                public static int[] DistanceCounters = new int[] { Ford_Mustang_2011, Audi_S3_ME75, Porsche_996_turbo_ME78, BMW_E46_330_MS43,
                            Ford_Focus_RS_ME90, GM_Corvette_C6_E38, Ford_Focus_ST_ME90, Mazda_RX8, Nissan_350Z, BMW_MSS52,
                            BMW_MS42, BMW_E90_M3_MSS60, Audi_MED91, Toyota_GT86, Audi_ME711, Volvo_ME701_250k };
                public static int[] WheelSlip = new int[] { Ford_Mustang_2011, Audi_S3_ME75, Porsche_996_turbo_ME78, BMW_E46_330_MS43,
                            Ford_Focus_RS_ME90, GM_Corvette_C6_E38, Ford_Focus_ST_ME90, Mazda_RX8, Nissan_350Z, BMW_MSS52,
                            BMW_MS42, BMW_E90_M3_MSS60, Audi_MED91, Toyota_GT86, Audi_ME711, Volvo_ME701_250k };
            }
        }

        /// <summary>
        /// Gearbox and drivetrain codes run from 0x01 to 0x05 and overlap the OEM numbers; for
        /// example, BMW_E92_DCT and Ford_Mustang_2011 both hold 0x01.
        /// </summary>
        public static class Powertrain
        {
            public static byte BMW_E92_DCT = 0x01;
            public static byte VW_Haldex = 0x02;
            public static byte VW_DSG_DQ250_GOLF5_GTI = 0x03;
            public static byte BMW_M4_DCT = 0x04;
            public static byte EXTERNAL_GEARBOX_CONTROLLER = 0x05;
            public static class VehicleFunctions
            {
                /// <summary>
                /// Features that no powertrain controller supports still get an array of length
                /// zero rather than null, so a membership scan over them finds nothing without
                /// needing a null check.
                /// </summary>
                public static int[] AC = new int[] { };
                public static int[] Traction = new int[] { };
                public static int[] CruiceControl = new int[] { };
                public static int[] WheelSpeed = new int[] { BMW_E92_DCT };
                /// <summary>
                /// ClutchSlip and Blip have no counterpart in OEM.VehicleFunctions.
                /// </summary>
                public static int[] ClutchSlip = new int[] { BMW_E92_DCT, BMW_M4_DCT };
                public static int[] Blip = new int[] { BMW_E92_DCT, VW_DSG_DQ250_GOLF5_GTI, BMW_M4_DCT, EXTERNAL_GEARBOX_CONTROLLER };
            }

            /// <summary>
            /// Repeats the channel names of OEM.EnableRTdata and adds ClutchSlip. Only DriveShaft,
            /// DrivenWheelSpeed and ClutchSlip have entries.
            /// </summary>
            public static class EnableRTdata
            {
                public static int[] WheelSpeedFront = new int[] { };
                public static int[] WheelSpeedRear = new int[] { };
                public static int[] DriveShaft = new int[] { BMW_E92_DCT, VW_DSG_DQ250_GOLF5_GTI, BMW_M4_DCT};
                public static int[] UndrivenWheelSpeed = new int[] { };
                public static int[] DrivenWheelSpeed = new int[] { BMW_E92_DCT};
                public static int[] Odometer = new int[] { };
                public static int[] DistanceCounters = new int[] { };
                public static int[] WheelSlip = new int[] { };

                /// <summary>
                /// EXTERNAL_GEARBOX_CONTROLLER appears here and in Blip, but in no drive-shaft or
                /// wheel-speed array.
                /// </summary>
                public static int[] ClutchSlip = new int[] { BMW_E92_DCT, VW_DSG_DQ250_GOLF5_GTI, BMW_M4_DCT, EXTERNAL_GEARBOX_CONTROLLER };
            }
        }
        /// <summary>
        /// Peripheral codes also start at 0x01. Unlike OEM and Powertrain, this group has no nested
        /// feature or channel arrays.
        /// </summary>
        public static class Peripherals
        {
            public static byte VolvoPowerSteering = 0x01;
            public static byte BmwE9xEKP = 0x02;
        }
    }
}
