/*
 * Value types for game quantities: worker counts by kind, a combined cost of gold, workers, goods
 * and tokens, token counts, a delivery route and an object array. Cost contains a WorkerTypesInt
 * and a TokenCost, and both convert implicitly into a Cost with everything else empty. Each type
 * saves to a string whose fields are joined by a separator unique to that type. Cost's string
 * therefore embeds the nested strings without its own split on "#COST#" breaking them apart. Load
 * splits on the same separator and parses the parts in the same order Save wrote them.
 */
using System;
using System.Collections.Generic;

public static class Structs
{


    /// <summary>
    /// Four independent counters, one per worker kind; nothing keeps them non-negative.
    /// </summary>
    public struct WorkerTypesInt
    {
        public int workerCount;
        public int researcherCount;
        public int engineerCount;
        public int expertCount;

        public WorkerTypesInt(int workerCount = 0, int researcherCount = 0, int engineerCount = 0, int expertCount = 0)
        {
            this.workerCount = workerCount;
            this.researcherCount = researcherCount;
            this.engineerCount = engineerCount;
            this.expertCount = expertCount;
        }
        /// <summary>
        /// Assigning a struct already copies all four ints, so this returns the same result as a
        /// plain assignment.
        /// </summary>
        public WorkerTypesInt Clone()
        {
            return new WorkerTypesInt(this.workerCount, this.researcherCount, this.engineerCount, this.expertCount);
        }
        public int GetTotal()
        {
            return workerCount + researcherCount + engineerCount + expertCount; 
        }
        public bool IsZero()
        {
            return workerCount == 0 && researcherCount == 0 && engineerCount == 0 && expertCount == 0;
        }


        /// <summary>
        /// Compare workers without asserting 0 = false
        /// </summary>
        public static bool HasWorkersAvailableIgnoreZero(WorkerTypesInt workersAvailable, WorkerTypesInt workersNeeded)
        {
            // Only kinds with a positive need are checked, so negative or zero counts on either
            // side never cause a failure. For example, available (-1,3,0,0) against needed
            // (0,2,0,0) gives true, while available >= needed gives false because -1 < 0.
            if (workersNeeded.workerCount > 0 && workersAvailable.workerCount < workersNeeded.workerCount)
                return false;
            else if (workersNeeded.researcherCount > 0 && workersAvailable.researcherCount < workersNeeded.researcherCount)
                return false;
            else if (workersNeeded.engineerCount > 0 && workersAvailable.engineerCount < workersNeeded.engineerCount)
                return false;
            else if (workersNeeded.expertCount > 0 && workersAvailable.expertCount < workersNeeded.expertCount)
                return false;
            return true;
        }

        public override string ToString()
        {
            return "W:" + workerCount + ", R:" + researcherCount + ", E:" + engineerCount+ ", X:" + expertCount;
        }

        /// <summary>
        /// For example, (2,0,1,0) becomes "2#WORKERTYPESINT#0#WORKERTYPESINT#1#WORKERTYPESINT#0".
        /// </summary>
        public string Save()
        {
            string[] arr = { "" + workerCount, "" + researcherCount, "" + engineerCount, "" + expertCount };

            return string.Join("#WORKERTYPESINT#", arr);
        }
        /// <summary>
        /// Expects at least four parts; fewer throws IndexOutOfRangeException, and a non-integer
        /// part makes int.Parse throw FormatException.
        /// </summary>
        public static WorkerTypesInt Load(string save)
        {
            string[] arr = save.Split(new string[] { "#WORKERTYPESINT#" }, StringSplitOptions.None);

            return new WorkerTypesInt(int.Parse(arr[0]), int.Parse(arr[1]), int.Parse(arr[2]), int.Parse(arr[3]));
        }




        public static bool operator !=(WorkerTypesInt a, WorkerTypesInt b)
        {
            return a.workerCount != b.workerCount || a.researcherCount != b.researcherCount || a.engineerCount != b.engineerCount || a.expertCount != b.expertCount;
        }
        public static bool operator ==(WorkerTypesInt a, WorkerTypesInt b)
        {
            return a.workerCount == b.workerCount && a.researcherCount == b.researcherCount && a.engineerCount == b.engineerCount && a.expertCount == b.expertCount;
        }
        /// <summary>
        /// The comparison is component-wise, so it is a partial order: for (1,0,0,0) and (0,1,0,0),
        /// both &gt;= and &lt;= are false.
        /// </summary>
        public static bool operator >=(WorkerTypesInt a, WorkerTypesInt b)
        {
            return a.workerCount >= b.workerCount && a.researcherCount >= b.researcherCount && a.engineerCount >= b.engineerCount && a.expertCount >= b.expertCount;
        }
        public static bool operator <=(WorkerTypesInt a, WorkerTypesInt b)
        {
            return a.workerCount <= b.workerCount && a.researcherCount <= b.researcherCount && a.engineerCount <= b.engineerCount && a.expertCount <= b.expertCount;
        }

        /// <summary>
        /// Each count is subtracted separately with no clamping, so results can go negative, e.g.
        /// (1,0,0,0) - (2,0,0,0) gives (-1,0,0,0).
        /// </summary>
        public static WorkerTypesInt operator -(WorkerTypesInt a, WorkerTypesInt b)
        {
            return new WorkerTypesInt(a.workerCount - b.workerCount, a.researcherCount - b.researcherCount, a.engineerCount - b.engineerCount, a.expertCount - b.expertCount);
        }
        public static WorkerTypesInt operator +(WorkerTypesInt a, WorkerTypesInt b)
        {
            return new WorkerTypesInt(a.workerCount + b.workerCount, a.researcherCount + b.researcherCount, a.engineerCount + b.engineerCount, a.expertCount + b.expertCount);
        }


        /// <summary>
        /// Lets a worker count be used wherever a Cost is expected; gold is 0, the goods list is
        /// empty and all tokens are 0.
        /// </summary>
        public static implicit operator Cost(WorkerTypesInt workerTypesInt)
        {
            return new Cost(0, workerTypesInt);
        }
    }



    /// <summary>
    ///  Structure used to represent a resource cost. Don't use { }'s when constructing one. Instead do "Cost t = new Cost (gold, workercount);"
    /// </summary>
    public struct Cost
    {
        public int gold;
        public WorkerTypesInt workers;
        /// <summary>
        /// May hold more than one entry of the same type when passed that way to a constructor;
        /// GetGoodsAmount and equality add such entries together.
        /// </summary>
        public Goods[] goodsList;
        public TokenCost tokenCost;

        /// <summary>
        /// A null goods list is replaced by an empty array, so Length and foreach work on any Cost
        /// built through a constructor.
        /// </summary>
        public Cost(int gold = 0, WorkerTypesInt workers = default(WorkerTypesInt), params Goods[] goodsList)
        {
            this.gold = gold;
            this.workers = workers;
            this.tokenCost = new TokenCost();
            if (goodsList == null) {
                goodsList = new Goods[0];
            }
            this.goodsList = goodsList;
        }
            
        public Cost(int gold, WorkerTypesInt workers, TokenCost tokenCost, params Goods[] goodsList)
        {
            this.gold = gold;
            this.workers = workers;
            this.tokenCost = tokenCost;
            if (goodsList == null) {
                goodsList = new Goods[0];
            }
            this.goodsList = goodsList;
        }

        /// <summary>
        /// Adds up the amounts of every entry with the given type, so it returns 0 when the type is
        /// absent.
        /// </summary>
        public int GetGoodsAmount(GoodsType goodsType)
        {
            int amt = 0;
            foreach (Goods goods in goodsList) {
                if(goods.type == goodsType) {
                    amt += goods.amt;
                }
            }

            return amt;
        }

        /// <summary>
        /// Increments the first entry of that type in place. The entry object is changed directly,
        /// so any other Cost that shares the same entry sees the change too. When the type is
        /// absent, a new array is built with one more entry of amount 1.
        /// </summary>
        public void AddGoods(GoodsType goodsType)
        {
            foreach (Goods goods in goodsList)
            {
                if (goods.type == goodsType)
                {
                    goods.amt += 1;
                    return;
                }
            }
            List<Goods> list = new List<Goods>(goodsList);
            list.Add(new Goods(goodsType, 1));

            goodsList = list.ToArray();
        }
        
        /// <summary>
        /// Decrements the first entry of the type in place and removes it from a rebuilt array only
        /// when the amount reaches exactly 0. An absent type is ignored, and an entry that goes
        /// below 0 stays in the list.
        /// </summary>
        public void DelGoods(GoodsType goodsType)
        {
            foreach (Goods goods in goodsList)
            {
                if (goods.type == goodsType)
                {
                    goods.amt -= 1;
                    if(goods.amt == 0) {
                        List<Goods> list = new List<Goods>();
                        foreach (var item in goodsList)
                        {
                            if (item != goods) {
                                list.Add(item);
                            }
                        }
                        goodsList = list.ToArray();
                    }



                    return;
                }
            }
            return;
        }

        /// <summary>
        /// Each goods entry is cloned, so later in-place changes such as AddGoods do not reach the
        /// original. The workers and tokenCost fields are structs and are copied by value.
        /// </summary>
        public Cost Clone()
        {
            Goods[] goodsArr = new Goods[this.goodsList.Length];
            for (int i = 0; i < this.goodsList.Length; i++)
            {
                goodsArr[i] = this.goodsList[i].Clone();
            }

            return new Cost(this.gold, this.workers, this.tokenCost, goodsArr);
        }

        public bool IsZero()
        {
            return gold == 0 && workers.workerCount == 0 && workers.researcherCount == 0 && workers.engineerCount == 0 && workers.expertCount == 0 && goodsList.Length == 0 && tokenCost.IsZero();
        }

        public override string ToString()
        {
            string sGoods = "";
            foreach(Goods g in goodsList) {
                sGoods += g + "; ";
            }

            return "G:" + gold + ", W:" + workers + ", T" + tokenCost + ", g:" + sGoods;
        }
        public string Save()
        {
            // The fields are written as gold, workers, goods, tokens, with the goods array joined
            // on its own separator. Load must read them in this order.
            string[] arr = { "" + gold, workers.Save(), MyUtils.Save_Array(goodsList, delegate(Goods goods) { return goods.Save(); }, "#GOODSARR#"), tokenCost.Save() };
                
            return string.Join("#COST#", arr);
        }

        public static Cost Load(string save)
        {

            string[] arr = save.Split(new string[] { "#COST#" }, StringSplitOptions.None);

            // Tokens come from part 3 and goods from part 2, matching the order Save wrote them
            // in, even though the constructor takes tokens before goods.
            return new Cost(int.Parse(arr[0]), WorkerTypesInt.Load(arr[1]), TokenCost.Load(arr[3]), MyUtils.Load_Array(arr[2], delegate(string str) { return Goods.Load(str); }, "#GOODSARR#"));
        }

        /// <summary>
        /// Sums gold, workers and tokens field by field, then merges goods by type. When both sides
        /// have type A with amounts 2 and 3, a's entry is cloned and set to 5, so a itself is
        /// unchanged. Types only in b are added as b's own entry objects, not copies.
        /// </summary>
        public static Cost operator +(Cost a, Cost b)
        {
            Cost outp = new Cost(a.gold + b.gold, a.workers+b.workers, a.tokenCost + b.tokenCost);

            List<Goods> newList = new List<Goods>(a.goodsList);

            foreach (Goods goods in b.goodsList)
            {
                bool goodsAdded = false;
                for (int i = 0; i < newList.Count; i++)
                {
                    if (newList[i].type == goods.type)
                    {
                        newList[i] = newList[i].Clone();
                        newList[i].amt += goods.amt;
                        goodsAdded = true;
                        break;
                    }
                }
                if (!goodsAdded)
                {
                    newList.Add(goods);
                }
            }

            outp.goodsList = newList.ToArray();

            return outp;
        }

        public static bool operator ==(Cost a, Cost b)
        {
            return a.gold == b.gold && a.workers == b.workers && GoodsEqual(a, b) && a.tokenCost == b.tokenCost;
        }
        /// <summary>
        /// Compares totals per type in both directions, so order and splitting do not matter. For
        /// example, [A:2, A:1] equals [A:3], and a type present in only one list fails the check.
        /// </summary>
        private static bool GoodsEqual(Cost a, Cost b)
        {
            if (a.goodsList == null || b.goodsList == null)
                return a.goodsList == b.goodsList;
            foreach (Goods g in a.goodsList)
                if (a.GetGoodsAmount(g.type) != b.GetGoodsAmount(g.type))
                    return false;
            foreach (Goods g in b.goodsList)
                if (a.GetGoodsAmount(g.type) != b.GetGoodsAmount(g.type))
                    return false;
            return true;
        }
        public static bool operator !=(Cost a, Cost b)
        {
            return !(a == b);
        }
    }



    //A struct to call a deliver route
    /// <summary>
    /// Structure used to represent a resource route to a building.
    /// </summary>
    public struct RouteInfo
    {
        public Building from;
        public Building to;
        public GoodsGroup goodsList;

        public RouteInfo(Building from, Building to, GoodsGroup goodsList)
        {
            this.from = from;
            this.to = to;
            this.goodsList = goodsList;
        }
    }


    /// <summary>
    /// The shorter constructors set the unnamed trailing tokens to 0, so new TokenCost(4) holds
    /// (4,0,0,0,0).
    /// </summary>
    public struct TokenCost {
        public int token1;
        public int token2;
        public int token3;
        public int token4;
        public int token5;

        public TokenCost(int token1, int token2, int token3, int token4, int token5) {
            this.token1 = token1;
            this.token2 = token2;
            this.token3 = token3;
            this.token4 = token4;
            this.token5 = token5;
        }
        public TokenCost(int token1) {
            this.token1 = token1;
            this.token2 = this.token3 = this.token4 = this.token5 = 0;
        }
        public TokenCost(int token1, int token2) {
            this.token1 = token1;
            this.token2 = token2;
            this.token3 = this.token4 = this.token5 = 0;
        }
        public TokenCost(int token1, int token2, int token3) {
            this.token1 = token1;
            this.token2 = token2;
            this.token3 = token3;
            this.token4 = this.token5 = 0;
        }
        public TokenCost(int token1, int token2, int token3, int token4) {
            this.token1 = token1;
            this.token2 = token2;
            this.token3 = token3;
            this.token4 = token4;
            this.token5 = 0;
        }

        public bool IsZero() {
            return this.token1 == 0 && this.token2 == 0 && this.token3 == 0 && this.token4 == 0 && this.token5 == 0; 
        }

        public override string ToString() {
            return "T1:" + this.token1 + ", T2:" + this.token2 + ", T3:" + this.token3 + ", T4:" + this.token4 + ", T5" + this.token5;
        } 

        public string Save() {
            string[] arr = { "" + token1, "" + token2, "" + token3, "" + token4, "" + token5 };
                
            return string.Join("#TOKENCOST#", arr);
        }

        /// <summary>
        /// Requires five integer parts; fewer throws IndexOutOfRangeException, and bad text makes
        /// int.Parse throw.
        /// </summary>
        public static TokenCost Load(string save) {

            string[] split = save.Split(new string[] { "#TOKENCOST#" }, StringSplitOptions.None);

            return new TokenCost(int.Parse(split[0]), int.Parse(split[1]), int.Parse(split[2]), int.Parse(split[3]), int.Parse(split[4]));
        }

        public static TokenCost operator -(TokenCost a, TokenCost b) {
            return new TokenCost(a.token1 - b.token1, a.token2 - b.token2, a.token3 - b.token3, a.token4 - b.token4, a.token5 - b.token5);
        }
        public static TokenCost operator +(TokenCost a, TokenCost b) {
            return new TokenCost(a.token1 + b.token1, a.token2 + b.token2, a.token3 + b.token3, a.token4 + b.token4, a.token5 + b.token5);
        }
        public static bool operator ==(TokenCost a, TokenCost b) {
            return a.token1 == b.token1 && a.token2 == b.token2 && a.token3 == b.token3 && a.token4 == b.token4 && a.token5 == b.token5;
        }
        public static bool operator !=(TokenCost a, TokenCost b) {
                return !(a == b);
        }
        /// <summary>
        /// Makes a token-only Cost with gold 0, no workers and an empty goods list.
        /// </summary>
        public static implicit operator Cost(TokenCost a) {
            return new Cost(0, new WorkerTypesInt(), a);
        }

    }

    /// <summary>
    /// Structure used to hold an array of objects
    /// </summary>
    public struct ObjectArr
    {
        public Object[] obj;

        /// <summary>
        /// Because of params, passing a single object[] stores that array itself, while separate
        /// arguments are wrapped in a new array.
        /// </summary>
        public ObjectArr(params object[] obj)
        {
            this.obj = obj;
        }
    }
}
