using System.Collections;

#nullable disable

namespace Core {
    /// <summary>
    /// Two-way map between the reserved words and built-in names of the modelling language and
    /// their token kinds. The static constructor fills the table once, and after that it is only
    /// read. A non-generic SortedList allows many concurrent readers while nothing modifies it, so
    /// lookups need no locking.
    /// </summary>
    public class KeywordTable {
        /// <summary>
        /// Keys are strings and values are boxed TokenKind. The list is sorted by key, so finding a
        /// word is a binary search, while finding a kind scans every entry.
        /// </summary>
        static System.Collections.SortedList keywords;
        static KeywordTable() {
            // No comparer is passed, so keys are ordered and matched with the default
            // case-sensitive string comparison. That is why "ref" and "Ref" can coexist as
            // separate keys, and why "True" or "smoothn" are not keywords.
            keywords = new System.Collections.SortedList();
            // Add throws ArgumentException on a key that is already present. A duplicate anywhere
            // in this list makes the static constructor fail, and every later use of KeywordTable
            // then throws TypeInitializationException. The order of these calls does not matter,
            // because each entry is inserted at its sorted position.
            keywords.Add((object)"time", (object)TokenKind.Value1);
            keywords.Add((object)"starttime", (object)TokenKind.Value2);
            keywords.Add((object)"stoptime", (object)TokenKind.Value3);
            keywords.Add((object)"dt", (object)TokenKind.Value4);
            keywords.Add((object)"dtmin", (object)TokenKind.Value5);
            keywords.Add((object)"dtmax", (object)TokenKind.Value6);
            keywords.Add((object)"pi", (object)TokenKind.Value7);
            keywords.Add((object)"true", (object)TokenKind.Value8);
            keywords.Add((object)"false", (object)TokenKind.Value9);
            keywords.Add((object)"infinity", (object)TokenKind.Value10);
            keywords.Add((object)"nan", (object)TokenKind.Value11);
            keywords.Add((object)"init", (object)TokenKind.Value14);
            keywords.Add((object)"const", (object)TokenKind.Value15);
            keywords.Add((object)"discrete", (object)TokenKind.Value13);
            keywords.Add((object)"if", (object)TokenKind.Value12);
            keywords.Add((object)"step", (object)TokenKind.Value16);
            keywords.Add((object)"pulse", (object)TokenKind.Value17);
            keywords.Add((object)"ramp", (object)TokenKind.Value18);
            keywords.Add((object)"table", (object)TokenKind.Value19);
            keywords.Add((object)"stepwise", (object)TokenKind.Value20);
            keywords.Add((object)"root", (object)TokenKind.Value21);
            keywords.Add((object)"integ", (object)TokenKind.Value22);
            keywords.Add((object)"smooth", (object)TokenKind.Value23);
            keywords.Add((object)"smooth3", (object)TokenKind.Value24);
            // Mixed-case names such as smoothN, randomInt or runIndex match only when written with
            // exactly this casing.
            keywords.Add((object)"smoothN", (object)TokenKind.Value25);
            keywords.Add((object)"delay", (object)TokenKind.Value26);
            keywords.Add((object)"delay3", (object)TokenKind.Value27);
            keywords.Add((object)"delayN", (object)TokenKind.Value28);
            keywords.Add((object)"forecast", (object)TokenKind.Value29);
            keywords.Add((object)"trend", (object)TokenKind.Value30);
            keywords.Add((object)"random", (object)TokenKind.Value58);
            keywords.Add((object)"randomInt", (object)TokenKind.Value59);
            keywords.Add((object)"triangular", (object)TokenKind.Value60);
            keywords.Add((object)"normal", (object)TokenKind.Value61);
            keywords.Add((object)"exponential", (object)TokenKind.Value62);
            keywords.Add((object)"erlang", (object)TokenKind.Value63);
            keywords.Add((object)"poisson", (object)TokenKind.Value64);
            keywords.Add((object)"binomial", (object)TokenKind.Value65);
            keywords.Add((object)"abs", (object)TokenKind.Value31);
            keywords.Add((object)"sqrt", (object)TokenKind.Value32);
            keywords.Add((object)"int", (object)TokenKind.Value33);
            keywords.Add((object)"round", (object)TokenKind.Value34);
            keywords.Add((object)"mod", (object)TokenKind.Value36);
            keywords.Add((object)"power", (object)TokenKind.Value35);
            keywords.Add((object)"min", (object)TokenKind.Value37);
            keywords.Add((object)"max", (object)TokenKind.Value38);
            keywords.Add((object)"sum", (object)TokenKind.Value39);
            keywords.Add((object)"prod", (object)TokenKind.Value40);
            keywords.Add((object)"mean", (object)TokenKind.Value41);
            keywords.Add((object)"exp", (object)TokenKind.Value45);
            keywords.Add((object)"log", (object)TokenKind.Value46);
            keywords.Add((object)"sin", (object)TokenKind.Value47);
            keywords.Add((object)"cos", (object)TokenKind.Value48);
            keywords.Add((object)"tan", (object)TokenKind.Value49);
            keywords.Add((object)"arcsin", (object)TokenKind.Value50);
            keywords.Add((object)"arccos", (object)TokenKind.Value51);
            keywords.Add((object)"arctan", (object)TokenKind.Value52);
            keywords.Add((object)"sinh", (object)TokenKind.Value53);
            keywords.Add((object)"cosh", (object)TokenKind.Value54);
            keywords.Add((object)"tanh", (object)TokenKind.Value55);
            keywords.Add((object)"sinwave", (object)TokenKind.Value56);
            keywords.Add((object)"coswave", (object)TokenKind.Value57);
            keywords.Add((object)"and", (object)TokenKind.Value74);
            keywords.Add((object)"or", (object)TokenKind.Value75);
            keywords.Add((object)"not", (object)TokenKind.Value76);
            keywords.Add((object)"reservoir", (object)TokenKind.Value85);
            keywords.Add((object)"conveyor", (object)TokenKind.Value86);
            keywords.Add((object)"queue", (object)TokenKind.Value87);
            keywords.Add((object)"oven", (object)TokenKind.Value88);
            keywords.Add((object)"inflow", (object)TokenKind.Value89);
            keywords.Add((object)"outflow", (object)TokenKind.Value90);
            keywords.Add((object)"maxinflow", (object)TokenKind.Value91);
            keywords.Add((object)"overflow", (object)TokenKind.Value92);
            keywords.Add((object)"leakflow", (object)TokenKind.Value93);
            keywords.Add((object)"unknownflow", (object)TokenKind.Value94);
            keywords.Add((object)"of", (object)TokenKind.Value95);
            keywords.Add((object)"from", (object)TokenKind.Value96);
            keywords.Add((object)"length", (object)TokenKind.Value42);
            keywords.Add((object)"low", (object)TokenKind.Value43);
            keywords.Add((object)"high", (object)TokenKind.Value44);
            keywords.Add((object)"module", (object)TokenKind.Value77);
            keywords.Add((object)"auto", (object)TokenKind.Value97);
            keywords.Add((object)"extends", (object)TokenKind.Value79);
            keywords.Add((object)"extended", (object)TokenKind.Value80);
            keywords.Add((object)"overridden", (object)TokenKind.Value81);
            keywords.Add((object)"result", (object)TokenKind.Value98);
            keywords.Add((object)"base", (object)TokenKind.Value78);
            keywords.Add((object)"assert", (object)TokenKind.Value99);
            keywords.Add((object)"include", (object)TokenKind.Value100);
            keywords.Add((object)"partial", (object)TokenKind.Value101);
            keywords.Add((object)"native", (object)TokenKind.Value103);
            keywords.Add((object)"final", (object)TokenKind.Value102);
            keywords.Add((object)"abstract", (object)TokenKind.Value82);
            keywords.Add((object)"package", (object)TokenKind.Value104);
            keywords.Add((object)"where", (object)TokenKind.Value105);
            keywords.Add((object)"runIndex", (object)TokenKind.Value106);
            keywords.Add((object)"runCount", (object)TokenKind.Value107);
            keywords.Add((object)"randomParam", (object)TokenKind.Value66);
            keywords.Add((object)"randomIntParam", (object)TokenKind.Value67);
            keywords.Add((object)"triangularParam", (object)TokenKind.Value68);
            keywords.Add((object)"normalParam", (object)TokenKind.Value69);
            keywords.Add((object)"exponentialParam", (object)TokenKind.Value70);
            keywords.Add((object)"erlangParam", (object)TokenKind.Value71);
            keywords.Add((object)"poissonParam", (object)TokenKind.Value72);
            keywords.Add((object)"binomialParam", (object)TokenKind.Value73);
            keywords.Add((object)"npv", (object)TokenKind.Value108);
            keywords.Add((object)"npve", (object)TokenKind.Value109);
            // Each dotted name is a single key. "Block.run" is found only when the whole text, dot
            // included, is looked up. Looking up "Block" yields the separate kind stored for the
            // bare word, and "run" on its own is not in the table.
            keywords.Add((object)"Block", (object)TokenKind.Value114);
            keywords.Add((object)"Block.terminate", (object)TokenKind.Value110);
            keywords.Add((object)"Block.identity", (object)TokenKind.Value111);
            keywords.Add((object)"Block.run", (object)TokenKind.Value128);
            keywords.Add((object)"Block.runByStream", (object)TokenKind.Value129);
            keywords.Add((object)"Block.runBySignal", (object)TokenKind.Value130);
            keywords.Add((object)"Block.transfer", (object)TokenKind.Value131);
            keywords.Add((object)"Block.advance", (object)TokenKind.Value132);
            keywords.Add((object)"Block.priority", (object)TokenKind.Value133);
            keywords.Add((object)"Block.queue", (object)TokenKind.Value134);
            keywords.Add((object)"Block.depart", (object)TokenKind.Value135);
            keywords.Add((object)"Block.seize", (object)TokenKind.Value136);
            keywords.Add((object)"Block.release", (object)TokenKind.Value137);
            keywords.Add((object)"Block.return", (object)TokenKind.Value138);
            keywords.Add((object)"Block.enter", (object)TokenKind.Value139);
            keywords.Add((object)"Block.leave", (object)TokenKind.Value140);
            keywords.Add((object)"Block.split", (object)TokenKind.Value141);
            keywords.Add((object)"Block.assemble", (object)TokenKind.Value142);
            keywords.Add((object)"Block.gather", (object)TokenKind.Value143);
            keywords.Add((object)"Block.matchChain", (object)TokenKind.Value144);
            keywords.Add((object)"Block.link", (object)TokenKind.Value146);
            keywords.Add((object)"Block.linkByPriority", (object)TokenKind.Value147);
            keywords.Add((object)"Block.count", (object)TokenKind.Value148);
            keywords.Add((object)"Block.unlink", (object)TokenKind.Value145);
            keywords.Add((object)"Block.select", (object)TokenKind.Value236);
            keywords.Add((object)"Block.preempt", (object)TokenKind.Value237);
            keywords.Add((object)"Block.assign", (object)TokenKind.Value238);
            keywords.Add((object)"Block.await", (object)TokenKind.Value239);
            keywords.Add((object)"Block.unlinkN", (object)TokenKind.Value240);
            keywords.Add((object)"transfer", (object)TokenKind.Value84);
            keywords.Add((object)"GeneratorBlock.byStream", (object)TokenKind.Value149);
            keywords.Add((object)"GeneratorBlock.bySignal", (object)TokenKind.Value150);
            keywords.Add((object)"transact", (object)TokenKind.Value151);
            keywords.Add((object)"that", (object)TokenKind.Value152);
            keywords.Add((object)"Stream", (object)TokenKind.Value115);
            keywords.Add((object)"Stream.empty", (object)TokenKind.Value112);
            keywords.Add((object)"Stream.take", (object)TokenKind.Value113);
            keywords.Add((object)"Stream.random", (object)TokenKind.Value116);
            keywords.Add((object)"Stream.randomInt", (object)TokenKind.Value117);
            keywords.Add((object)"Stream.triangular", (object)TokenKind.Value118);
            keywords.Add((object)"Stream.normal", (object)TokenKind.Value119);
            keywords.Add((object)"Stream.exponential", (object)TokenKind.Value120);
            keywords.Add((object)"Stream.erlang", (object)TokenKind.Value121);
            keywords.Add((object)"Stream.poisson", (object)TokenKind.Value122);
            keywords.Add((object)"Stream.binomial", (object)TokenKind.Value123);
            keywords.Add((object)"Signal", (object)TokenKind.Value124);
            keywords.Add((object)"Signal.empty", (object)TokenKind.Value125);
            keywords.Add((object)"Signal.merge", (object)TokenKind.Value126);
            keywords.Add((object)"Signal.exponential", (object)TokenKind.Value127);
            keywords.Add((object)"Queue.create", (object)TokenKind.Value153);
            keywords.Add((object)"Queue.content", (object)TokenKind.Value181);
            keywords.Add((object)"Queue.contentStats", (object)TokenKind.Value182);
            keywords.Add((object)"Queue.enqueueCount", (object)TokenKind.Value183);
            keywords.Add((object)"Queue.zeroEntryEnqueueCount", (object)TokenKind.Value184);
            keywords.Add((object)"Queue.waitTime", (object)TokenKind.Value185);
            keywords.Add((object)"Queue.nonZeroEntryWaitTime", (object)TokenKind.Value186);
            keywords.Add((object)"Facility.create", (object)TokenKind.Value154);
            keywords.Add((object)"Facility.isInterrupted", (object)TokenKind.Value157);
            keywords.Add((object)"Facility.count", (object)TokenKind.Value158);
            keywords.Add((object)"Facility.countStats", (object)TokenKind.Value159);
            keywords.Add((object)"Facility.captureCount", (object)TokenKind.Value160);
            keywords.Add((object)"Facility.utilisationCount", (object)TokenKind.Value161);
            keywords.Add((object)"Facility.utilisationCountStats", (object)TokenKind.Value162);
            keywords.Add((object)"Facility.queueLength", (object)TokenKind.Value163);
            keywords.Add((object)"Facility.queueLengthStats", (object)TokenKind.Value164);
            keywords.Add((object)"Facility.totalWaitTime", (object)TokenKind.Value165);
            keywords.Add((object)"Facility.waitTime", (object)TokenKind.Value166);
            keywords.Add((object)"Facility.totalHoldingTime", (object)TokenKind.Value167);
            keywords.Add((object)"Facility.holdingTime", (object)TokenKind.Value168);
            keywords.Add((object)"Storage.create", (object)TokenKind.Value155);
            keywords.Add((object)"Storage.capacity", (object)TokenKind.Value169);
            keywords.Add((object)"Storage.content", (object)TokenKind.Value170);
            keywords.Add((object)"Storage.contentStats", (object)TokenKind.Value171);
            keywords.Add((object)"Storage.useCount", (object)TokenKind.Value172);
            keywords.Add((object)"Storage.usedContent", (object)TokenKind.Value173);
            keywords.Add((object)"Storage.contentUtilisation", (object)TokenKind.Value174);
            keywords.Add((object)"Storage.contentUtilisationStats", (object)TokenKind.Value175);
            keywords.Add((object)"Storage.queueLength", (object)TokenKind.Value176);
            keywords.Add((object)"Storage.queueLengthStats", (object)TokenKind.Value177);
            keywords.Add((object)"Storage.totalWaitTime", (object)TokenKind.Value178);
            keywords.Add((object)"Storage.waitTime", (object)TokenKind.Value179);
            keywords.Add((object)"Storage.averageHoldingTime", (object)TokenKind.Value180);
            keywords.Add((object)"MatchChain.create", (object)TokenKind.Value156);
            // "ref" and "Ref" map to different kinds. With a case-insensitive comparer these two
            // Add calls would collide and throw.
            keywords.Add((object)"ref", (object)TokenKind.Value189);
            keywords.Add((object)"Ref", (object)TokenKind.Value187);
            keywords.Add((object)"Ref.create", (object)TokenKind.Value188);
            keywords.Add((object)"Ref.changed", (object)TokenKind.Value190);
            keywords.Add((object)"SamplingStats", (object)TokenKind.Value191);
            keywords.Add((object)"SamplingStats.emptyInts", (object)TokenKind.Value192);
            keywords.Add((object)"SamplingStats.emptyFloats", (object)TokenKind.Value193);
            keywords.Add((object)"SamplingStats.count", (object)TokenKind.Value197);
            keywords.Add((object)"SamplingStats.min", (object)TokenKind.Value198);
            keywords.Add((object)"SamplingStats.max", (object)TokenKind.Value199);
            keywords.Add((object)"SamplingStats.mean", (object)TokenKind.Value200);
            keywords.Add((object)"SamplingStats.mean2", (object)TokenKind.Value201);
            keywords.Add((object)"SamplingStats.variance", (object)TokenKind.Value202);
            keywords.Add((object)"SamplingStats.deviation", (object)TokenKind.Value203);
            keywords.Add((object)"SamplingStats.add", (object)TokenKind.Value204);
            keywords.Add((object)"SamplingStats.append", (object)TokenKind.Value205);
            keywords.Add((object)"TimingStats", (object)TokenKind.Value194);
            keywords.Add((object)"TimingStats.emptyInts", (object)TokenKind.Value195);
            keywords.Add((object)"TimingStats.emptyFloats", (object)TokenKind.Value196);
            keywords.Add((object)"TimingStats.count", (object)TokenKind.Value206);
            keywords.Add((object)"TimingStats.min", (object)TokenKind.Value207);
            keywords.Add((object)"TimingStats.max", (object)TokenKind.Value208);
            keywords.Add((object)"TimingStats.last", (object)TokenKind.Value209);
            keywords.Add((object)"TimingStats.minTime", (object)TokenKind.Value210);
            keywords.Add((object)"TimingStats.maxTime", (object)TokenKind.Value211);
            keywords.Add((object)"TimingStats.startTime", (object)TokenKind.Value212);
            keywords.Add((object)"TimingStats.lastTime", (object)TokenKind.Value213);
            keywords.Add((object)"TimingStats.sum", (object)TokenKind.Value214);
            keywords.Add((object)"TimingStats.sum2", (object)TokenKind.Value215);
            keywords.Add((object)"TimingStats.mean", (object)TokenKind.Value216);
            keywords.Add((object)"TimingStats.mean2", (object)TokenKind.Value217);
            keywords.Add((object)"TimingStats.variance", (object)TokenKind.Value218);
            keywords.Add((object)"TimingStats.deviation", (object)TokenKind.Value219);
            keywords.Add((object)"TimingStats.add", (object)TokenKind.Value220);
            keywords.Add((object)"LinkChain", (object)TokenKind.Value221);
            keywords.Add((object)"LinkChain.createFIFO", (object)TokenKind.Value222);
            keywords.Add((object)"LinkChain.createLIFO", (object)TokenKind.Value223);
            keywords.Add((object)"LinkChain.createSIRO", (object)TokenKind.Value224);
            keywords.Add((object)"LinkChain.createByPriorities", (object)TokenKind.Value225);
            keywords.Add((object)"LinkChain.queueLength", (object)TokenKind.Value226);
            keywords.Add((object)"LinkChain.queueLengthStats", (object)TokenKind.Value227);
            keywords.Add((object)"LinkChain.totalWaitTime", (object)TokenKind.Value228);
            keywords.Add((object)"LinkChain.waitTime", (object)TokenKind.Value229);
            keywords.Add((object)"LinkChain.averageResidenceTime", (object)TokenKind.Value230);
            keywords.Add((object)"TransactCounter", (object)TokenKind.Value231);
            keywords.Add((object)"TransactCounter.create", (object)TokenKind.Value232);
            keywords.Add((object)"TransactCounter.totalCount", (object)TokenKind.Value233);
            keywords.Add((object)"TransactCounter.count", (object)TokenKind.Value234);
            keywords.Add((object)"TransactCounter.rate", (object)TokenKind.Value235);
            keywords.Add((object)"extern", (object)TokenKind.Value83);
            // Capacity grows in steps while entries are added. Nothing is added after this point,
            // so the spare slots are released.
            keywords.TrimToSize();
        }
        /// <summary>
        /// Returns the kind for a reserved word, or TokenKind.Value0 when the word is not in the
        /// table. A null keyword throws ArgumentNullException from the SortedList indexer rather
        /// than returning Value0.
        /// </summary>
        public static TokenKind GetToken (string keyword) {
            // The non-generic indexer returns null for a missing key instead of throwing, and the
            // check below relies on that. Every stored value is a boxed TokenKind, so the unboxing
            // cast cannot fail.
            object value = keywords[(object)keyword];
            if (value != null) {
                return (TokenKind)value;
            }
            return TokenKind.Value0;
        }
        /// <summary>
        /// Reverse lookup from a kind to its word. Returns null for a kind that no entry maps to,
        /// for example Value0.
        /// </summary>
        public static string GetKeyword (TokenKind kind) {
            // IndexOfValue compares values with Equals in key order and stops at the first match.
            // The cost therefore grows with the table size, and if two words ever share a kind,
            // the one that sorts first is returned.
            int index = keywords.IndexOfValue((object)kind);
            if (index >= 0) {
                return (string)keywords.GetKey(index);
            }
            return null;
        }
        /// <summary>
        /// This is a linear scan over all values. A boxed enum compares equal by type and value, so
        /// every kind GetToken can return other than Value0 is found here.
        /// </summary>
        public static bool ContainsToken (TokenKind kind) {
            return keywords.ContainsValue((object)kind);
        }
        /// <summary>
        /// This is a binary search over the keys with the same case-sensitive comparison as
        /// GetToken. A null keyword throws ArgumentNullException.
        /// </summary>
        public static bool ContainsKeyword (string keyword) {
            return keywords.ContainsKey((object)keyword);
        }
    }
}
