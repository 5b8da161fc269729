/*
 * Serializable value that groups a closest-approach distance, the time to reach it and a
 * TowardsCPA flag, all set together through the constructor.
 */
namespace Torrimex.Navsuite.SharedLocalModules
{
    using System;

    using Torrimex.Navsuite.Geo;
    using Torrimex.Navsuite.SharedLocalModules;

    [Serializable()]
    public struct TargetDanger
    {
        public int CPAM;   // in meter
        public int TCPAS;   //in second
        public bool TowardsCPA;  // if closer go far away

        public TargetDanger(int cpaM, int tcpaS, bool towards)
        {
            CPAM = cpaM;
            TCPAS = tcpaS;
            TowardsCPA = towards;
        }
    
    }

}
