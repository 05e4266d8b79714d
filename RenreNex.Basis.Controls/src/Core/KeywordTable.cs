/*
 * Maps the language's reserved words, including dotted names such as Block.unlink or Stream.take,
 * to TokenKind values held in one static SortedList that the static constructor fills once.
 * GetToken and ContainsKeyword look up by text with a binary search on the keys. GetKeyword and
 * ContainsToken go the other way with a linear scan of the values. Nothing here adds to the list
 * after the constructor, so all four methods only read it, and no setup call is needed before
 * using them.
 */
using System.Collections;

#nullable disable

namespace Core {
    /// <summary>
    /// All members are static, so callers use the class without an instance.
    /// </summary>
    public class KeywordTable {
        /// <summary>
        /// Keys are keyword strings and values are boxed TokenKind entries; the SortedList keeps
        /// keys ordered with its default comparer, which distinguishes case, so ref and Ref below
        /// are separate entries.
        /// </summary>
        static System.Collections.SortedList keywords;
        /// <summary>
        /// Runs once before the first use of any member. Each Add throws ArgumentException on a key
        /// already present, so a repeated keyword would make type initialisation fail and every
        /// later call to this class throw. Insertion order does not matter, because the list sorts
        /// keys as they go in.
        /// </summary>
        static KeywordTable() {
            keywords = new System.Collections.SortedList();
            keywords.Add("time", TokenKind.Value1);
            keywords.Add("starttime", TokenKind.Value2);
            keywords.Add("stoptime", TokenKind.Value3);
            // dt, dtmin and dtmax are three distinct keys; a prefix such as dtm matches none of
            // them and returns Value0.
            keywords.Add("dt", TokenKind.Value4);
            keywords.Add("dtmin", TokenKind.Value5);
            keywords.Add("dtmax", TokenKind.Value6);
            // Literal names like pi, true and false are keywords too, so GetToken returns their
            // kinds rather than Value0.
            keywords.Add("pi", TokenKind.Value7);
            keywords.Add("true", TokenKind.Value8);
            keywords.Add("false", TokenKind.Value9);
            keywords.Add("infinity", TokenKind.Value10);
            keywords.Add("nan", TokenKind.Value11);
            keywords.Add("init", TokenKind.Value14);
            keywords.Add("const", TokenKind.Value15);
            keywords.Add("discrete", TokenKind.Value13);
            keywords.Add("if", TokenKind.Value12);
            keywords.Add("step", TokenKind.Value16);
            keywords.Add("pulse", TokenKind.Value17);
            keywords.Add("ramp", TokenKind.Value18);
            keywords.Add("table", TokenKind.Value19);
            keywords.Add("stepwise", TokenKind.Value20);
            keywords.Add("root", TokenKind.Value21);
            keywords.Add("integ", TokenKind.Value22);
            keywords.Add("smooth", TokenKind.Value23);
            keywords.Add("smooth3", TokenKind.Value24);
            // smoothN and delayN contain an uppercase N; because matching is case-sensitive,
            // smoothn would not be found.
            keywords.Add("smoothN", TokenKind.Value25);
            keywords.Add("delay", TokenKind.Value26);
            keywords.Add("delay3", TokenKind.Value27);
            keywords.Add("delayN", TokenKind.Value28);
            keywords.Add("forecast", TokenKind.Value29);
            keywords.Add("trend", TokenKind.Value30);
            // These distribution names share text with the Stream.* and *Param entries further
            // down, but each full string is its own key: random gives Value58, Stream.random
            // Value116 and randomParam Value66.
            keywords.Add("random", TokenKind.Value58);
            keywords.Add("randomInt", TokenKind.Value59);
            keywords.Add("triangular", TokenKind.Value60);
            keywords.Add("normal", TokenKind.Value61);
            keywords.Add("exponential", TokenKind.Value62);
            keywords.Add("erlang", TokenKind.Value63);
            keywords.Add("poisson", TokenKind.Value64);
            keywords.Add("binomial", TokenKind.Value65);
            keywords.Add("abs", TokenKind.Value31);
            keywords.Add("sqrt", TokenKind.Value32);
            keywords.Add("int", TokenKind.Value33);
            keywords.Add("round", TokenKind.Value34);
            keywords.Add("mod", TokenKind.Value36);
            keywords.Add("power", TokenKind.Value35);
            keywords.Add("min", TokenKind.Value37);
            keywords.Add("max", TokenKind.Value38);
            keywords.Add("sum", TokenKind.Value39);
            keywords.Add("prod", TokenKind.Value40);
            keywords.Add("mean", TokenKind.Value41);
            keywords.Add("exp", TokenKind.Value45);
            keywords.Add("log", TokenKind.Value46);
            keywords.Add("sin", TokenKind.Value47);
            keywords.Add("cos", TokenKind.Value48);
            keywords.Add("tan", TokenKind.Value49);
            keywords.Add("arcsin", TokenKind.Value50);
            keywords.Add("arccos", TokenKind.Value51);
            keywords.Add("arctan", TokenKind.Value52);
            keywords.Add("sinh", TokenKind.Value53);
            keywords.Add("cosh", TokenKind.Value54);
            keywords.Add("tanh", TokenKind.Value55);
            keywords.Add("sinwave", TokenKind.Value56);
            keywords.Add("coswave", TokenKind.Value57);
            // and, or and not are word operators mapped to Value74, Value75 and Value76; the word
            // not is also the text UnaryExpression prints for its OffAlt case.
            keywords.Add("and", TokenKind.Value74);
            keywords.Add("or", TokenKind.Value75);
            keywords.Add("not", TokenKind.Value76);
            keywords.Add("reservoir", TokenKind.Value85);
            keywords.Add("conveyor", TokenKind.Value86);
            keywords.Add("queue", TokenKind.Value87);
            keywords.Add("oven", TokenKind.Value88);
            keywords.Add("inflow", TokenKind.Value89);
            keywords.Add("outflow", TokenKind.Value90);
            keywords.Add("maxinflow", TokenKind.Value91);
            keywords.Add("overflow", TokenKind.Value92);
            keywords.Add("leakflow", TokenKind.Value93);
            keywords.Add("unknownflow", TokenKind.Value94);
            keywords.Add("of", TokenKind.Value95);
            keywords.Add("from", TokenKind.Value96);
            // length, low and high are keywords as well, so GetToken returns Value42, Value43 and
            // Value44 for them rather than Value0.
            keywords.Add("length", TokenKind.Value42);
            keywords.Add("low", TokenKind.Value43);
            keywords.Add("high", TokenKind.Value44);
            keywords.Add("module", TokenKind.Value77);
            keywords.Add("auto", TokenKind.Value97);
            keywords.Add("extends", TokenKind.Value79);
            keywords.Add("extended", TokenKind.Value80);
            keywords.Add("overridden", TokenKind.Value81);
            keywords.Add("result", TokenKind.Value98);
            keywords.Add("base", TokenKind.Value78);
            keywords.Add("assert", TokenKind.Value99);
            keywords.Add("include", TokenKind.Value100);
            keywords.Add("partial", TokenKind.Value101);
            keywords.Add("native", TokenKind.Value103);
            keywords.Add("final", TokenKind.Value102);
            keywords.Add("abstract", TokenKind.Value82);
            keywords.Add("package", TokenKind.Value104);
            keywords.Add("where", TokenKind.Value105);
            keywords.Add("runIndex", TokenKind.Value106);
            keywords.Add("runCount", TokenKind.Value107);
            keywords.Add("randomParam", TokenKind.Value66);
            keywords.Add("randomIntParam", TokenKind.Value67);
            keywords.Add("triangularParam", TokenKind.Value68);
            keywords.Add("normalParam", TokenKind.Value69);
            keywords.Add("exponentialParam", TokenKind.Value70);
            keywords.Add("erlangParam", TokenKind.Value71);
            keywords.Add("poissonParam", TokenKind.Value72);
            keywords.Add("binomialParam", TokenKind.Value73);
            keywords.Add("npv", TokenKind.Value108);
            keywords.Add("npve", TokenKind.Value109);
            // A dotted name is one key: GetToken("Block.unlink") returns Value145, while
            // GetToken("Block") gives Value114 and GetToken("unlink") gives Value0, since the
            // parts are never looked up separately.
            keywords.Add("Block", TokenKind.Value114);
            keywords.Add("Block.terminate", TokenKind.Value110);
            keywords.Add("Block.identity", TokenKind.Value111);
            keywords.Add("Block.run", TokenKind.Value128);
            keywords.Add("Block.runByStream", TokenKind.Value129);
            keywords.Add("Block.runBySignal", TokenKind.Value130);
            keywords.Add("Block.transfer", TokenKind.Value131);
            keywords.Add("Block.advance", TokenKind.Value132);
            keywords.Add("Block.priority", TokenKind.Value133);
            keywords.Add("Block.queue", TokenKind.Value134);
            keywords.Add("Block.depart", TokenKind.Value135);
            keywords.Add("Block.seize", TokenKind.Value136);
            keywords.Add("Block.release", TokenKind.Value137);
            keywords.Add("Block.return", TokenKind.Value138);
            keywords.Add("Block.enter", TokenKind.Value139);
            keywords.Add("Block.leave", TokenKind.Value140);
            keywords.Add("Block.split", TokenKind.Value141);
            keywords.Add("Block.assemble", TokenKind.Value142);
            keywords.Add("Block.gather", TokenKind.Value143);
            keywords.Add("Block.matchChain", TokenKind.Value144);
            keywords.Add("Block.link", TokenKind.Value146);
            keywords.Add("Block.linkByPriority", TokenKind.Value147);
            keywords.Add("Block.count", TokenKind.Value148);
            // Block.unlink and transfer are the words UnlinkExpression.ToString writes, so
            // GetKeyword(TokenKind.Value145) returns Block.unlink.
            keywords.Add("Block.unlink", TokenKind.Value145);
            keywords.Add("Block.select", TokenKind.Value236);
            keywords.Add("Block.preempt", TokenKind.Value237);
            keywords.Add("Block.assign", TokenKind.Value238);
            keywords.Add("Block.await", TokenKind.Value239);
            keywords.Add("Block.unlinkN", TokenKind.Value240);
            // Plain transfer (Value84) is a separate key from Block.transfer (Value131).
            keywords.Add("transfer", TokenKind.Value84);
            keywords.Add("GeneratorBlock.byStream", TokenKind.Value149);
            keywords.Add("GeneratorBlock.bySignal", TokenKind.Value150);
            keywords.Add("transact", TokenKind.Value151);
            keywords.Add("that", TokenKind.Value152);
            keywords.Add("Stream", TokenKind.Value115);
            keywords.Add("Stream.empty", TokenKind.Value112);
            keywords.Add("Stream.take", TokenKind.Value113);
            keywords.Add("Stream.random", TokenKind.Value116);
            keywords.Add("Stream.randomInt", TokenKind.Value117);
            keywords.Add("Stream.triangular", TokenKind.Value118);
            keywords.Add("Stream.normal", TokenKind.Value119);
            keywords.Add("Stream.exponential", TokenKind.Value120);
            keywords.Add("Stream.erlang", TokenKind.Value121);
            keywords.Add("Stream.poisson", TokenKind.Value122);
            keywords.Add("Stream.binomial", TokenKind.Value123);
            keywords.Add("Signal", TokenKind.Value124);
            keywords.Add("Signal.empty", TokenKind.Value125);
            keywords.Add("Signal.merge", TokenKind.Value126);
            keywords.Add("Signal.exponential", TokenKind.Value127);
            // Queue.create (Value153) and the lowercase queue (Value87) are unrelated keys, since
            // a dotted name is matched as a whole.
            keywords.Add("Queue.create", TokenKind.Value153);
            keywords.Add("Queue.content", TokenKind.Value181);
            keywords.Add("Queue.contentStats", TokenKind.Value182);
            keywords.Add("Queue.enqueueCount", TokenKind.Value183);
            keywords.Add("Queue.zeroEntryEnqueueCount", TokenKind.Value184);
            keywords.Add("Queue.waitTime", TokenKind.Value185);
            keywords.Add("Queue.nonZeroEntryWaitTime", TokenKind.Value186);
            keywords.Add("Facility.create", TokenKind.Value154);
            keywords.Add("Facility.isInterrupted", TokenKind.Value157);
            keywords.Add("Facility.count", TokenKind.Value158);
            keywords.Add("Facility.countStats", TokenKind.Value159);
            keywords.Add("Facility.captureCount", TokenKind.Value160);
            keywords.Add("Facility.utilisationCount", TokenKind.Value161);
            keywords.Add("Facility.utilisationCountStats", TokenKind.Value162);
            keywords.Add("Facility.queueLength", TokenKind.Value163);
            keywords.Add("Facility.queueLengthStats", TokenKind.Value164);
            keywords.Add("Facility.totalWaitTime", TokenKind.Value165);
            keywords.Add("Facility.waitTime", TokenKind.Value166);
            keywords.Add("Facility.totalHoldingTime", TokenKind.Value167);
            keywords.Add("Facility.holdingTime", TokenKind.Value168);
            keywords.Add("Storage.create", TokenKind.Value155);
            keywords.Add("Storage.capacity", TokenKind.Value169);
            keywords.Add("Storage.content", TokenKind.Value170);
            keywords.Add("Storage.contentStats", TokenKind.Value171);
            keywords.Add("Storage.useCount", TokenKind.Value172);
            keywords.Add("Storage.usedContent", TokenKind.Value173);
            keywords.Add("Storage.contentUtilisation", TokenKind.Value174);
            keywords.Add("Storage.contentUtilisationStats", TokenKind.Value175);
            keywords.Add("Storage.queueLength", TokenKind.Value176);
            keywords.Add("Storage.queueLengthStats", TokenKind.Value177);
            keywords.Add("Storage.totalWaitTime", TokenKind.Value178);
            keywords.Add("Storage.waitTime", TokenKind.Value179);
            keywords.Add("Storage.averageHoldingTime", TokenKind.Value180);
            keywords.Add("MatchChain.create", TokenKind.Value156);
            // ref and Ref differ only in case, and the default comparer treats them as distinct
            // keys giving Value189 and Value187; a lookup of REF returns Value0.
            keywords.Add("ref", TokenKind.Value189);
            keywords.Add("Ref", TokenKind.Value187);
            keywords.Add("Ref.create", TokenKind.Value188);
            keywords.Add("Ref.changed", TokenKind.Value190);
            keywords.Add("SamplingStats", TokenKind.Value191);
            // Statistic names such as SamplingStats.mean and TimingStats.mean repeat the same
            // method word under different prefixes and map to different kinds, Value200 and
            // Value216, so the prefix must be kept in the lookup string.
            keywords.Add("SamplingStats.emptyInts", TokenKind.Value192);
            keywords.Add("SamplingStats.emptyFloats", TokenKind.Value193);
            keywords.Add("SamplingStats.count", TokenKind.Value197);
            keywords.Add("SamplingStats.min", TokenKind.Value198);
            keywords.Add("SamplingStats.max", TokenKind.Value199);
            keywords.Add("SamplingStats.mean", TokenKind.Value200);
            keywords.Add("SamplingStats.mean2", TokenKind.Value201);
            keywords.Add("SamplingStats.variance", TokenKind.Value202);
            keywords.Add("SamplingStats.deviation", TokenKind.Value203);
            keywords.Add("SamplingStats.add", TokenKind.Value204);
            keywords.Add("SamplingStats.append", TokenKind.Value205);
            keywords.Add("TimingStats", TokenKind.Value194);
            keywords.Add("TimingStats.emptyInts", TokenKind.Value195);
            keywords.Add("TimingStats.emptyFloats", TokenKind.Value196);
            keywords.Add("TimingStats.count", TokenKind.Value206);
            keywords.Add("TimingStats.min", TokenKind.Value207);
            keywords.Add("TimingStats.max", TokenKind.Value208);
            keywords.Add("TimingStats.last", TokenKind.Value209);
            keywords.Add("TimingStats.minTime", TokenKind.Value210);
            keywords.Add("TimingStats.maxTime", TokenKind.Value211);
            keywords.Add("TimingStats.startTime", TokenKind.Value212);
            keywords.Add("TimingStats.lastTime", TokenKind.Value213);
            keywords.Add("TimingStats.sum", TokenKind.Value214);
            keywords.Add("TimingStats.sum2", TokenKind.Value215);
            keywords.Add("TimingStats.mean", TokenKind.Value216);
            keywords.Add("TimingStats.mean2", TokenKind.Value217);
            keywords.Add("TimingStats.variance", TokenKind.Value218);
            keywords.Add("TimingStats.deviation", TokenKind.Value219);
            keywords.Add("TimingStats.add", TokenKind.Value220);
            keywords.Add("LinkChain", TokenKind.Value221);
            keywords.Add("LinkChain.createFIFO", TokenKind.Value222);
            keywords.Add("LinkChain.createLIFO", TokenKind.Value223);
            keywords.Add("LinkChain.createSIRO", TokenKind.Value224);
            keywords.Add("LinkChain.createByPriorities", TokenKind.Value225);
            keywords.Add("LinkChain.queueLength", TokenKind.Value226);
            keywords.Add("LinkChain.queueLengthStats", TokenKind.Value227);
            keywords.Add("LinkChain.totalWaitTime", TokenKind.Value228);
            keywords.Add("LinkChain.waitTime", TokenKind.Value229);
            keywords.Add("LinkChain.averageResidenceTime", TokenKind.Value230);
            keywords.Add("TransactCounter", TokenKind.Value231);
            keywords.Add("TransactCounter.create", TokenKind.Value232);
            keywords.Add("TransactCounter.totalCount", TokenKind.Value233);
            keywords.Add("TransactCounter.count", TokenKind.Value234);
            keywords.Add("TransactCounter.rate", TokenKind.Value235);
            keywords.Add("extern", TokenKind.Value83);
            // Shrinks the capacity to the number of entries, since the list is complete here and
            // no later code in this class adds to it.
            keywords.TrimToSize();
        }
        /// <summary>
        /// Returns the kind for an exact, case-sensitive match of the whole string, or Value0 when
        /// the string is not a keyword.
        /// </summary>
        public static TokenKind GetToken (string keyword) {
            // The SortedList indexer does a binary search and yields null for an absent key
            // instead of throwing; a null keyword, however, throws ArgumentNullException.
            object value = keywords[keyword];
            // Every stored value is a boxed TokenKind, so after the null test the unboxing cast
            // cannot fail; for example "sqrt" gives Value32.
            if (value != null) {
                return (TokenKind)value;
            }
            // No keyword in the table is assigned Value0, so callers can compare with it to
            // recognise a non-keyword such as "foo" or "Sqrt".
            return TokenKind.Value0;
        }
        /// <summary>
        /// Reverse lookup from kind to text, the opposite direction to GetToken; it returns null
        /// when no keyword has that kind, for instance Value0.
        /// </summary>
        public static string GetKeyword (TokenKind kind) {
            // IndexOfValue compares with Equals one entry at a time, so the cost grows with the
            // table size. The index it returns is the position in key order, not in the order of
            // the Add calls, and if several keys shared a kind, the one sorting first would win.
            int index = keywords.IndexOfValue(kind);
            if (index >= 0) {
                // GetKey with that sorted index returns the matching key, so Value84 yields
                // transfer.
                return (string)keywords.GetKey(index);
            }
            return null;
        }
        /// <summary>
        /// Same linear scan as GetKeyword, but it only reports whether the kind occurs;
        /// ContainsToken(TokenKind.Value0) is false.
        /// </summary>
        public static bool ContainsToken (TokenKind kind) {
            return keywords.ContainsValue(kind);
        }
        /// <summary>
        /// Binary search on the keys with the same case-sensitive comparer as GetToken, so it is
        /// true exactly when GetToken would return something other than Value0; a null keyword
        /// throws ArgumentNullException.
        /// </summary>
        public static bool ContainsKeyword (string keyword) {
            return keywords.ContainsKey(keyword);
        }
    }
}
