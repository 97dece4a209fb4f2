/*
 * Turns a set of loaded test documents into a tree of summary statistics. FillTreeParametr clears
 * the shared tree, then for each quantity gathers one value per document and its file name into
 * two parallel lists. It hands these to InsertNodeStatistic, which runs Stats over the values and
 * adds a result node with any outliers listed beneath it. For a non-empty set the general group is
 * always built first; the break, Young modulus and cyclic groups follow only when the documents
 * qualify. The lists are reused, so they are cleared after every quantity.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace RalneLio
{
    /// <summary>
    /// Each call to FillTreeParametr rebuilds one tree in place, and Parameters hands out that same
    /// instance, so anyone holding it sees the new contents after every call.
    /// </summary>
    public class CalculateStats
    {
        /// <summary>
        /// Created once and never replaced; only its contents change.
        /// </summary>
        [NonSerialized]
        private SpecialTree<Parameter> _parameters = new SpecialTree<Parameter>();

        /// <summary>
        /// Szablon na dodanie wiersza parametrów
        /// </summary>
        /// <param name="path"></param>
        /// <param name="parent"></param>
        /// <param name="text"></param>
        private void InsertNodeStatistic(List<double> data, List<string> path, SpecialTreeNode<Parameter> parent, string text, string ID, string prec, string unit)
        {
            // The node text pairs the caption with what Stats formats for precision prec and unit,
            // where prec is a .NET numeric format such as F3.
            Stats result = new Stats();
            result.Calculate(data.ToArray());
            SpecialTreeNode<Parameter> newnode = _parameters.AddNode(parent, new Parameter(text, result.ResultToString(prec, unit)), ID);
            // IndError holds positions into data. When it is empty, no error child node is added.
            if (result.IndError.Count != 0)
            {
                // The error child's ID is the parent ID plus _Error, e.g. Main_MaxForce_Error. Its
                // entries get _Error_1, _Error_2 and so on, in IndError order.
                SpecialTreeNode<Parameter> errorCls = _parameters.AddNode(newnode, new Parameter("Błędy grube"), ID + "_Error");

                int indE = 0;
                string template;
                foreach (int i in result.IndError)
                {
                    // The template becomes e.g. "{0:F3} [kN]", so a value of 12.3456 is shown with
                    // three decimals as 12.346 followed by the unit.
                    template = "{0:" + prec + "} " + unit;
                    // path[i] names the file that produced the outlier, so data and path must be
                    // filled in the same order and hold the same number of entries.
                    _parameters.AddNode(errorCls, new Parameter(path[i], String.Format(template, data[i])), ID + "_Error_" + (++indE).ToString());
                }
            }
        }

        /// <summary>
        /// Returns the same tree that FillTreeParametr clears and refills. After a call with no
        /// documents it is empty.
        /// </summary>
        public SpecialTree<Parameter> Parameters { get { return _parameters; } }

        /// <summary>
        /// Obliczanie statystyk i wypełnianie tabeli statystyk
        /// </summary>
        public void FillTreeParametr(Dictionary<string, Document> docs)
        {
            // Clearing first means every call discards the previous results, even when it returns
            // early below or an exception stops filling.
            _parameters.Clear();

            // An empty dictionary leaves the tree empty. The code below needs at least one
            // document because it reads the first key.
            if (docs.Count == 0)
            {
                return;
            }

            // Any exception in the steps below ends filling with no report and keeps whatever
            // nodes were already added.
            try
            {
                // General parameters take every document with no filter, so each index lookup
                // below must be valid for every loaded document.
                SpecialTreeNode<Parameter> statMain = _parameters.AddNode(new Parameter("Parametry ogólne"), "Main");

                // firstData and firstPath are parallel lists reused for every quantity: one value
                // and one file name per document, cleared after each InsertNodeStatistic call.
                List<double> firstData = new List<double>();
                List<string> firstPath = new List<string>();

                foreach (Document currDoc in docs.Values)
                {
                    // The stored time is multiplied by dTime, so a RealTime of 1500 with a dTime of
                    // 0.01 gives 15 s.
                    firstData.Add(currDoc.CharacteristicPoint.RealTime * currDoc.CalculateParam.dTime);
                    // Only the file name is kept, so documents with the same name in different
                    // folders get identical labels in the outlier list.
                    firstPath.Add(Path.GetFileName(currDoc.FilePath));
                }
                //Czas
                InsertNodeStatistic(firstData, firstPath, statMain, "Czas trwania właściwego testu Tr =", "Main_RealTime", "F3", "[s]");

                firstData.Clear();
                firstPath.Clear();
                //Sila
                foreach (Document currDoc in docs.Values)
                {
                    // CharacteristicPoint fields hold sample indices into TableForce and
                    // TablePosition, not the values themselves.
                    firstData.Add(currDoc.TableForce[currDoc.CharacteristicPoint.MinForce]);
                    firstPath.Add(Path.GetFileName(currDoc.FilePath));
                }
                InsertNodeStatistic(firstData, firstPath, statMain, "Minimalna siła Fmin =", "Main_MinForce", "F3", "[kN]");

                firstData.Clear();
                firstPath.Clear();
                //Sila
                foreach (Document currDoc in docs.Values)
                {
                    firstData.Add(currDoc.TableForce[currDoc.CharacteristicPoint.MaxForce]);
                    firstPath.Add(Path.GetFileName(currDoc.FilePath));
                }
                InsertNodeStatistic(firstData, firstPath, statMain, "Maksymalna siła Fmax =", "Main_MaxForce", "F3", "[kN]");

                firstData.Clear();
                firstPath.Clear();
                foreach (Document currDoc in docs.Values)
                {
                    // Stress scales the maximum force by CoeffStress and divides by 1000. For
                    // example, a force of 50 with CoeffStress 40 gives 2.0.
                    firstData.Add(currDoc.TableForce[currDoc.CharacteristicPoint.MaxForce] * currDoc.UserTestParam.CoeffStress / 1000f);
                    firstPath.Add(Path.GetFileName(currDoc.FilePath));
                }
                InsertNodeStatistic(firstData, firstPath, statMain, "Wytrzymałość σmax =", "Main_MaxStress", "F3", "[MPa]");

                firstData.Clear();
                firstPath.Clear();
                foreach (Document currDoc in docs.Values)
                {
                    // Displacement is measured from the sample at TestRealStart. A position of 3.2
                    // there and 4.7 at MinExtense gives 1.5.
                    firstData.Add(currDoc.TablePosition[currDoc.CharacteristicPoint.MinExtense] - currDoc.TablePosition[currDoc.CharacteristicPoint.TestRealStart]);
                    firstPath.Add(Path.GetFileName(currDoc.FilePath));
                }
                InsertNodeStatistic(firstData, firstPath, statMain, "Minimalne przemieszczenie Δlmin =", "Main_MinPosition", "F3", "[mm]");

                firstData.Clear();
                firstPath.Clear();
                foreach (Document currDoc in docs.Values)
                {
                    firstData.Add(currDoc.TablePosition[currDoc.CharacteristicPoint.MaxExtense] - currDoc.TablePosition[currDoc.CharacteristicPoint.TestRealStart]);
                    firstPath.Add(Path.GetFileName(currDoc.FilePath));
                }
                InsertNodeStatistic(firstData, firstPath, statMain, "Maksymalne przemieszczenie Δlmax =", "Main_MaxPosition", "F3", "[mm]");

                firstData.Clear();
                firstPath.Clear();

                bool isBreak;
                // The first key in dictionary enumeration order picks the document whose test type
                // decides the Evans and cyclic branches for the whole set.
                IEnumerator<string> firstKey = docs.Keys.GetEnumerator();
                firstKey.MoveNext();
                // isBreak is reused as a flag meaning at least one document qualifies. It is reset
                // again before the Young section.
                isBreak = false;
                List<string> noInfo = new List<string>();
                foreach (Document currDoc in docs.Values)
                {
                    // A document counts as broken only when break work is enabled and a break
                    // index was found (Break != -1). Every other document is remembered by file
                    // name.
                    if (currDoc.CalculateParam.IsBreakWork && currDoc.CharacteristicPoint.Break != -1)
                        isBreak = true;
                    else
                        noInfo.Add(Path.GetFileName(currDoc.FilePath));
                }
                // The break group is created only if at least one document qualifies. If none
                // does, noInfo is filled but never shown.
                if (isBreak)
                {
                    SpecialTreeNode<Parameter> statBreak = _parameters.AddNode(new Parameter("Parametry niszczące"), "Break");

                    // Only qualifying documents contribute, so these lists may be shorter than
                    // docs. Values and paths stay aligned because both are added under the same
                    // condition.
                    foreach (Document currDoc in docs.Values)
                    {
                        if (currDoc.CalculateParam.IsBreakWork && currDoc.CharacteristicPoint.Break != -1)
                        {
                            // Work is multiplied by 1000 for display, e.g. 0.75 becomes 750.
                            firstData.Add(currDoc.CalculateParam.WorkBreakRezult * 1000f);
                            firstPath.Add(Path.GetFileName(currDoc.FilePath));
                        }
                    }
                    InsertNodeStatistic(firstData, firstPath, statBreak, "Praca zniszczenia Wbreak =", "Break_W", "F3", "[Nmm]");

                    firstData.Clear();
                    firstPath.Clear();


                    foreach (Document currDoc in docs.Values)
                    {
                        if (currDoc.CalculateParam.IsBreakWork && currDoc.CharacteristicPoint.Break != -1)
                        {
                            // Divided by 1000 for display, e.g. 4500 becomes 4.5.
                            firstData.Add(currDoc.CalculateParam.WorkBreakRezultPerS / 1000f);
                            firstPath.Add(Path.GetFileName(currDoc.FilePath));
                        }
                    }
                    InsertNodeStatistic(firstData, firstPath, statBreak, "Przeliczona praca zniszczenia Wbreak/S =", "Break_WS", "F3", "[N/mm]");

                    firstData.Clear();
                    firstPath.Clear();

                    // The Evans flag is read from the first document only and then applied to all
                    // qualifying documents.
                    if (docs[firstKey.Current].UserTestParam.TypeTestParam.IsEvansTest)
                    {
                        foreach (Document currDoc in docs.Values)
                        {
                            if (currDoc.CalculateParam.IsBreakWork && currDoc.CharacteristicPoint.Break != -1)
                            {
                                // Uses the force at the break index, scaled by CoeffEvans and
                                // divided by 1000, e.g. 20 × 150 / 1000 = 3.0.
                                firstData.Add(currDoc.TableForce[currDoc.CharacteristicPoint.Break] * currDoc.UserTestParam.CoeffEvans / 1000f);
                                firstPath.Add(Path.GetFileName(currDoc.FilePath));
                            }
                        }
                        InsertNodeStatistic(firstData, firstPath, statBreak, "Odporność na kruche pękanie KIc =", "Break_KIc", "F3", "[MPa√m]");

                        firstData.Clear();
                        firstPath.Clear();
                    }

                    foreach (Document currDoc in docs.Values)
                    {
                        if (currDoc.CalculateParam.IsBreakWork && currDoc.CharacteristicPoint.Break != -1)
                        {
                            // Plain force at the break index, with no scaling.
                            firstData.Add(currDoc.TableForce[currDoc.CharacteristicPoint.Break]);
                            firstPath.Add(Path.GetFileName(currDoc.FilePath));
                        }
                    }
                    InsertNodeStatistic(firstData, firstPath, statBreak, "Siła niszcząca Fbreak =", "Break_F", "F3", "[kN]");

                    firstData.Clear();
                    firstPath.Clear();

                    // Non-broken files are listed under Break_NoBreak, with IDs numbered from 1 in
                    // dictionary order.
                    if (noInfo.Count > 0)
                    {
                        SpecialTreeNode<Parameter> noBreak = _parameters.AddNode(statBreak, new Parameter("Nie nastąpiło zerwanie"), "Break_NoBreak");
                        int ind = 0;
                        foreach (string fileName in noInfo)
                        {
                            _parameters.AddNode(noBreak, new Parameter(fileName), "Break_NoBreak_" + (++ind).ToString());
                        }
                    }
                }
                // Cleared unconditionally because the same list next collects the documents
                // without a Young result.
                noInfo.Clear();

                isBreak = false;
                foreach (Document currDoc in docs.Values)
                {
                    // Only documents with the Young calculation enabled and its phase at FINISH
                    // provide modulus values.
                    if (currDoc.CalculateParam.IsYoung && currDoc.CalculateParam.YoungFase == YoungFase.FINISH)
                    {
                        isBreak = true;
                    }
                    else
                        noInfo.Add(Path.GetFileName(currDoc.FilePath));
                }
                if (isBreak)
                {
                    SpecialTreeNode<Parameter> youngMain = _parameters.AddNode(new Parameter("Moduł Younga"), "YoungModule");

                    foreach (Document currDoc in docs.Values)
                    {
                        if (currDoc.CalculateParam.IsYoung && currDoc.CalculateParam.YoungFase == YoungFase.FINISH)
                        {
                            // The stored result is divided by 1000 before being shown under the
                            // [GPa] label.
                            firstData.Add(currDoc.CalculateParam.YoungSecRezult / 1000f);
                            firstPath.Add(Path.GetFileName(currDoc.FilePath));
                        }
                    }
                    // The secant and regression results are gathered in two passes with the same
                    // filter, so each value list stays aligned with its path list.
                    InsertNodeStatistic(firstData, firstPath, youngMain, "Metoda siecznej E =", "YoungModule_ESec", "F3", "[GPa]");
                    firstData.Clear();
                    firstPath.Clear();

                    foreach (Document currDoc in docs.Values)
                    {
                        if (currDoc.CalculateParam.IsYoung && currDoc.CalculateParam.YoungFase == YoungFase.FINISH)
                        {
                            firstData.Add(currDoc.CalculateParam.YoungLRRezult / 1000f);
                            firstPath.Add(Path.GetFileName(currDoc.FilePath));
                        }
                    }

                    InsertNodeStatistic(firstData, firstPath, youngMain, "Metoda regresji E =", "YoungModule_ELR", "F3", "[GPa]");
                    firstData.Clear();
                    firstPath.Clear();


                    // Like the break group, this list of files appears only when at least one
                    // document has a finished Young result.
                    if (noInfo.Count > 0)
                    {
                        SpecialTreeNode<Parameter> notYoung = _parameters.AddNode(youngMain, new Parameter("Moduł Younga nieobliczony"), "YoungModule_NoYoung");
                        int ind = 0;
                        foreach (string fileName in noInfo)
                        {
                            _parameters.AddNode(notYoung, new Parameter(fileName), "YoungModule_NoYoung_" + (++ind).ToString());
                        }
                    }
                }
                noInfo.Clear();

                // secondData collects the per-document minimum over cycles and firstData the
                // maximum. Both pair with firstPath, which gets one entry per document.
                List<double> secondData = new List<double>();

                //Próby cykliczne
                if (docs[firstKey.Current].UserTestParam.TypeTestParam.IsCyclicTest)
                {
                    // Whether this group appears depends on the first document's test type. Every
                    // document then contributes one entry per measure, even one with no cycles.
                    SpecialTreeNode<Parameter> cycle = _parameters.AddNode(new Parameter("Próba cykliczna"), "Cyclic");

                    // Force-controlled loading reports strain measures taken from positions. Any
                    // other load type reports force reduction and relaxation instead.
                    if (docs[firstKey.Current].UserTestParam.TestCyclicParam.TypeLoad == Loads.Force)
                    {
                        //Maksymalne odkształcenie całkowite
                        double max = 0f ;
                        double min = 0f;
                        double extval;
                        foreach (Document currDoc in docs.Values)
                        {
                            // Resetting for each document keeps one document's extremes from
                            // carrying into the next.
                            max = min = 0;
                            // The cycle count is taken from CyclicPoint2, so the other per-cycle
                            // lists must have at least that many entries. When there are no
                            // cycles, max and min stay 0.
                            for (int i = 0; i < currDoc.CharacteristicPoint.CyclicPoint2.Count; i++)
                            {
                                // Total strain at each cycle's maximum extension is measured from
                                // the first cycle's start (CyclicPoint1[0]), not from that cycle's
                                // own start.
                                extval =  currDoc.TablePosition[currDoc.CharacteristicPoint.MaxExtenseCycle[i]] - currDoc.TablePosition[currDoc.CharacteristicPoint.CyclicPoint1[0]];
                                if (i == 0)
                                {
                                    // The first cycle seeds both extremes, so all-negative values
                                    // are handled correctly instead of being compared against 0.
                                    max = min = extval;
                                }
                                else
                                {
                                    max = extval > max ? extval : max;
                                    min = extval < min ? extval : min;
                                }
                            }
                            // Scaling by CoeffExtens and 100 gives the value shown under [%], e.g.
                            // 0.2 × 0.05 × 100 = 1.0.
                            firstData.Add(max * currDoc.UserTestParam.CoeffExtens * 100f);
                            secondData.Add(min * currDoc.UserTestParam.CoeffExtens * 100f);
                            firstPath.Add(Path.GetFileName(currDoc.FilePath));
                        }

                        // Both calls can share firstPath because firstData and secondData each
                        // received exactly one value per document, in the same order.
                        InsertNodeStatistic(firstData, firstPath, cycle, "Maksymalne odkształcenie całkowite εtotmax =", "Cyclic_etotmax", "F3", "[%]");
                        InsertNodeStatistic(secondData, firstPath, cycle, "Minimalne odkształcenie całkowite εtotmin =", "Cyclic_etotmin", "F3", "[%]");

                        firstData.Clear();
                        secondData.Clear();
                        firstPath.Clear();

                        //Maksymalne odkształcenie elastyczne
                        max = 0d; 
                        min = 0d;
                        foreach (Document currDoc in docs.Values)
                        {
                            max = min = 0;
                            for (int i = 0; i < currDoc.CharacteristicPoint.CyclicPoint2.Count; i++)
                            {
                                // Elastic part: the distance between the cycle's maximum extension
                                // and its CyclicPoint4 sample.
                                extval = currDoc.TablePosition[currDoc.CharacteristicPoint.MaxExtenseCycle[i]] - currDoc.TablePosition[currDoc.CharacteristicPoint.CyclicPoint4[i]];
                                if (i == 0)
                                {
                                    max = min = extval;
                                }
                                else
                                {
                                    max = extval > max ? extval : max;
                                    min = extval < min ? extval : min;
                                }
                            }
                            firstData.Add(max * currDoc.UserTestParam.CoeffExtens * 100f);
                            secondData.Add(min * currDoc.UserTestParam.CoeffExtens * 100f);
                            firstPath.Add(Path.GetFileName(currDoc.FilePath));
                        }

                        InsertNodeStatistic(firstData, firstPath, cycle, "Maksymalne odkształcenie elastyczne εelmax =", "Cyclic_eelmax", "F3", "[%]");
                        InsertNodeStatistic(secondData, firstPath, cycle, "Minimalne odkształcenie elastyczne εelmin =", "Cyclic_eelmin", "F3", "[%]");

                        firstData.Clear();
                        secondData.Clear();
                        firstPath.Clear();

                        //Maksymalne odkształcenie plastyczne
                        max = 0f; min = 0f;
                        foreach (Document currDoc in docs.Values)
                        {
                            max = min = 0;
                            for (int i = 0; i < currDoc.CharacteristicPoint.CyclicPoint2.Count; i++)
                            {
                                // Plastic part: each cycle's CyclicPoint4 measured from the first
                                // cycle's start. For the same cycle, elastic plus plastic equals
                                // total.
                                extval = currDoc.TablePosition[currDoc.CharacteristicPoint.CyclicPoint4[i]] - currDoc.TablePosition[currDoc.CharacteristicPoint.CyclicPoint1[0]];
                                if (i == 0)
                                {
                                    max = min = extval;
                                }
                                else
                                {
                                    max = extval > max ? extval : max;
                                    min = extval < min ? extval : min;
                                }
                            }
                            firstData.Add(max * currDoc.UserTestParam.CoeffExtens * 100f);
                            secondData.Add(min * currDoc.UserTestParam.CoeffExtens * 100f);
                            firstPath.Add(Path.GetFileName(currDoc.FilePath));
                        }
                        InsertNodeStatistic(firstData, firstPath, cycle, "Maksymalne odkształcenie plastyczne εplmax =", "Cyclic_plmax", "F3", "[%]");
                        InsertNodeStatistic(secondData, firstPath, cycle, "Minimalne odkształcenie plastyczne εplmin =", "Cyclic_plmin", "F3", "[%]");

                        firstData.Clear();
                        secondData.Clear();
                        firstPath.Clear();

                        //Maksymalna retardacja
                        max = 0f; 
                        min = 0f;
                        foreach (Document currDoc in docs.Values)
                        {
                            max = min = 0;
                            for (int i = 0; i < currDoc.CharacteristicPoint.CyclicPoint2.Count; i++)
                            {
                                // The range between this cycle's maximum and minimum extension.
                                extval = currDoc.TablePosition[currDoc.CharacteristicPoint.MaxExtenseCycle[i]] - currDoc.TablePosition[currDoc.CharacteristicPoint.MinExtenseCycle[i]];

                                if (i == 0)
                                {
                                    max = min = extval;
                                }
                                else
                                {
                                    max = extval > max ? extval : max;
                                    min = extval < min ? extval : min;
                                }
                            }
                            firstData.Add(max * currDoc.UserTestParam.CoeffExtens * 100f);
                            secondData.Add(min * currDoc.UserTestParam.CoeffExtens * 100f);
                            firstPath.Add(Path.GetFileName(currDoc.FilePath));
                        }

                        InsertNodeStatistic(firstData, firstPath, cycle, "Maksymalna retardacja Δεmax =", "Cyclic_demax", "F3", "[%]");
                        InsertNodeStatistic(secondData, firstPath, cycle, "Minimalna retardacja Δεmax =", "Cyclic_demin", "F3", "[%]");

                        firstData.Clear();
                        secondData.Clear();
                        firstPath.Clear();
                    }
                    else
                    {
                        //Maksymalna reduckja
                        double max = 0f; 
                        double min = 0f;
                        foreach (Document currDoc in docs.Values)
                        {
                            max = min = 0;
                            for (int i = 0; i < currDoc.CharacteristicPoint.CyclicPoint2.Count; i++)
                            {
                                // Compares each cycle's force at CyclicPoint3 with that of cycle
                                // 0. Forces of 10 then 9 give 1 - 9/10 = 0.1, shown as 10 %.
                                double sFCurr =  currDoc.TableForce[currDoc.CharacteristicPoint.CyclicPoint3[i]];
                                sFCurr /= currDoc.TableForce[currDoc.CharacteristicPoint.CyclicPoint3[0]];
                                sFCurr = 1f - sFCurr;
                                if (i == 0)
                                {
                                    // Cycle 0 divides its force by itself and yields 0. So with at
                                    // least one cycle, the maximum is at least 0 and the minimum
                                    // at most 0.
                                    max = min = sFCurr;
                                }
                                else
                                {
                                    max = sFCurr > max ? sFCurr : max;
                                    min = sFCurr < min ? sFCurr : min;
                                }

                            }
                            firstData.Add(max * 100f);
                            secondData.Add(min * 100f);
                            firstPath.Add(Path.GetFileName(currDoc.FilePath));
                        }

                        InsertNodeStatistic(firstData, firstPath, cycle, "Maksymalna redukcja siły bwmax =", "Cyclic_bwmax", "F3", "[%]");
                        InsertNodeStatistic(secondData, firstPath, cycle, "Minimalna redukcja siły bwmin =", "Cyclic_bwmin", "F3", "[%]");

                        firstData.Clear();
                        secondData.Clear();
                        firstPath.Clear();

                        //Maksymalna relaksacja
                        max = 0f; min = 0f;
                        foreach (Document currDoc in docs.Values)
                        {
                            max = min = 0;
                            for (int i = 0; i < currDoc.CharacteristicPoint.CyclicPoint2.Count; i++)
                            {
                                // Relaxation is the gap between each cycle's maximum and minimum
                                // force, kept in force units with no scaling.
                                double sFCurr = currDoc.TableForce[currDoc.CharacteristicPoint.MaxForceCycle[i]];
                                sFCurr -= currDoc.TableForce[currDoc.CharacteristicPoint.MinForceCycle[i]];
                                if (i == 0)
                                {
                                    max = min = sFCurr;
                                }
                                else
                                {
                                    max = sFCurr > max ? sFCurr : max;
                                    min = sFCurr < min ? sFCurr : min;
                                }

                            }
                            firstData.Add(max);
                            secondData.Add(min);
                            firstPath.Add(Path.GetFileName(currDoc.FilePath));
                        }
                        InsertNodeStatistic(firstData, firstPath, cycle, "Maksymalna relaksacja ΔFmax =", "Cyclic_dfmax", "F3", "[kN]");
                        InsertNodeStatistic(secondData, firstPath, cycle, "Minimalna relaksacja ΔFmin =", "Cyclic_dfmin", "F3", "[kN]");

                        firstData.Clear();
                        secondData.Clear();
                        firstPath.Clear();
                    }
                }
                // Reached only when no exception occurred above.
                firstKey.Dispose();
            }
            catch
            {
            }

        }
    }
}
