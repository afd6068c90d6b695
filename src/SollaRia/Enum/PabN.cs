namespace SollaRia.Enum
{
    // PAB_N_ID of the services whose need assessment form the app handles
    public enum PabN
    {
        ACCOMMODATION = 3,
        SCHOOL = 5,
        WORK_VISA = 6,
        ACCOMMODATION_SUMMARY = 13,
        TELEPHONE_SIM_CARD,
        MOBILITY,
        FINANCE,
        TRANSPORT,
        ELECTRICITY_WATER_GAS,
        CLEANING_SERVICE,
        HOBBIES
    }
}
