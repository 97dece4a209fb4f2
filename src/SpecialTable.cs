using System;

namespace RalneLio {
    public class TableGrowEventArgs<T> : EventArgs {
        readonly T[] table;
        readonly int size;

        /// <summary>
        /// The array is stored by reference, not copied, so handlers see the store's own buffer.
        /// </summary>
        public TableGrowEventArgs(T[] t, int s) {
            table = t;
            size = s;
        }

        public T[] Table {
            get {
                return table;
            }
        }

        public int Size {
            get {
                return size;
            }
        }
    }

    public class MinMaxEventArgs<T> : EventArgs {
        readonly int minInd;
        readonly int maxInd;
        T minVal;
        T maxVal;

        public MinMaxEventArgs(int mini, int maxi, T minval, T maxval) {
            minInd = mini;
            maxInd = maxi;
            minVal = minval;
            maxVal = maxval;
        }

        public int MinInd {
            get {
                return minInd;
            }
        }

        public int MaxInd {
            get {
                return maxInd;
            }
        }

        public T MinVal {
            get {
                return minVal;
            }
        }

        public T MaxVal {
            get {
                return maxVal;
            }
        }
    }

    /// <summary>
    /// Класс <see cref="SpecialTable{T}"/> реализует простейщую динамическую структуру данных, основанную
    /// на массивах возрастающей длины. 
    /// В процессе добавления новой записи <see cref="Add(T)"/> вычисляются минимум и максимум 
    /// добавляемых данных (соответственно, свойства <see cref="MinVal"/> и <see cref="MaxVal"/>) и 
    /// увеличивается индекс. Предусмотрено использование метода <see cref="Add(T, bool)"/>
    /// с последующим вызовом метода <see cref="IncIndAfterAdd"/> для отложенного увеличения индекса.
    /// </summary>
    public class SpecialTable<T> where T : IComparable, IConvertible, new() {
        T[][] table;
        int sizeBuffBuff;             // Количество буферов в каждом столбце
        int sizeBuff;                 // Длина каждого внутреннего буфера
        int[] currInd;                // Индекс текущего элемента.

        int[] minInd;                 // Индекс минимума
        int[] maxInd;                 // Индекс максимума
        T minVal;
        T maxVal;
        T lastVal;

        bool eventMinMaxWithGrow;     // Признак наступления события обработки изменения минимума/максимума вместе с TableGrow

        public delegate void TableGrowHandler(object sender, TableGrowEventArgs<T> ea);
        public delegate void ChangingMinMaxHandler(object sender, MinMaxEventArgs<T> ea);
        event TableGrowHandler tableGrowHandler;
        public event TableGrowHandler TableGrow {
            add {
                lock (this) {
                    tableGrowHandler += value;
                }
            }
            remove {
                lock (this) {
                    tableGrowHandler -= value;
                }
            }
        }

        event ChangingMinMaxHandler changingMinMaxHandler;
        public event ChangingMinMaxHandler ChangingMinMax {
            add {
                lock (this) {
                    changingMinMaxHandler += value;
                }
            }
            remove {
                lock (this) {
                    changingMinMaxHandler -= value;
                }
            }
        }

        /// <summary>
        /// When eventMinMaxWithGrow is true, min/max notifications are raised here, once per filled
        /// buffer, instead of on every change in Add.
        /// </summary>
        void OnTableGrow(T[] table, int size) {
            if (tableGrowHandler != null)
                tableGrowHandler(this, new TableGrowEventArgs<T>(table, size));
            if (eventMinMaxWithGrow)
                OnChangingMinMax();
        }
        /// <summary>
        /// Raises TableGrow for the buffer at the current position, using the position within it as
        /// the size. When called from IncIndex, that size equals the buffer length.
        /// </summary>
        public void OnTableGrow() {
            OnTableGrow(table[currInd[0]], currInd[1]);
        }

        void OnChangingMinMax() {
            if (changingMinMaxHandler != null)
                changingMinMaxHandler(this, new MinMaxEventArgs<T>(MinIndex, MaxIndex, MinVal, MaxVal));
        }

        /// <summary>
        /// Конструктор класса <see cref="SpecialTable{T}"/>, определяющий размеры
        /// внутренних буферов.
        /// </summary>
        /// <param name="sizeBB">Начальное количество буферов (и шаг его увеличения).</param>
        /// <param name="sizeB">Длина каждого буфера.</param>
        public SpecialTable(int sizeBB, int sizeB) {
            currInd = new int[2];
            minInd = new int[2];
            maxInd = new int[2];
            minVal = default(T) == null ? default(T) : new T();
            maxVal = default(T) == null ? default(T) : new T();
            lastVal = default(T) == null ? default(T) : new T();
            eventMinMaxWithGrow = true;

            sizeBuffBuff = sizeBB;
            sizeBuff = sizeB;
            table = new T[sizeBuffBuff][];

            Clear();
        }

        /// <summary>
        /// Метод, осуществляющий сброс значений индекса и минимума и максимума:
        /// <see cref="MinVal"/> и <see cref="MaxVal"/>.
        /// </summary>
        public void Clear() {
            currInd[0] = 0;
            currInd[1] = 0;

            // Only the first buffer is replaced and the outer array keeps its length. IncIndex
            // allocates later buffers again as the position reaches them.
            table[0] = new T[sizeBuff];

            lastVal = new T();

            minInd[0] = 0;           // Индекс минимума
            minInd[1] = 0;           // Индекс минимума
            maxInd[0] = 0;           // Индекс максимума
            maxInd[1] = 0;           // Индекс максимума
            minVal = new T();
            maxVal = new T();

            // Subscribers receive the reset extremes at once, whatever the value of
            // eventMinMaxWithGrow.
            OnChangingMinMax();
        }

        /// <summary>
        /// Метод, осуществляющий добавление новой записи с автоматическим увеличением индекса
        /// и вычислением минимумов и максимумов (<see cref="MinVal"/> и <see cref="MaxVal"/>).
        /// </summary>
        /// <param name="val">Значение добавляемой записи.</param>
        public void Add(T val) {
            Add(val, true);
        }


        /// <summary>
        /// Метод, осуществляющий добавление новой записи с вычислением минимума и максимума
        /// и, при <paramref name="bIncInd"/> равном true, с увеличением индекса.
        /// При <paramref name="bIncInd"/> равном false индекс не изменяется; его можно увеличить
        /// позже методом <see cref="IncIndAfterAdd"/>.
        /// </summary>
        /// <param name="val">Значение записи.</param>
        /// <param name="bIncInd">
        /// Параметр, определяющий необходимо ли, также, изменить индекс.
        /// </param>
        public void Add(T val, bool bIncInd) {
            table[currInd[0]][currInd[1]] = val;
            lastVal = val;
            // The first value seeds both extremes, so it is never compared against the new T()
            // values set by Clear.
            if (currInd[0] == 0 && currInd[1] == 0) {
                minVal = val;
                maxVal = val;

                minInd[0] = currInd[0];
                minInd[1] = currInd[1];
                maxInd[0] = currInd[0];
                maxInd[1] = currInd[1];
                if (!eventMinMaxWithGrow)
                    OnChangingMinMax();
            } else {
                // Strict comparisons keep the earliest position when an equal extreme arrives
                // again.
                if (val.CompareTo(maxVal) > 0) {
                    maxVal = val;
                    maxInd[0] = currInd[0];
                    maxInd[1] = currInd[1];
                    if (!eventMinMaxWithGrow)
                        OnChangingMinMax();
                }
                if (val.CompareTo(minVal) < 0) {
                    minVal = val;
                    minInd[0] = currInd[0];
                    minInd[1] = currInd[1];
                    if (!eventMinMaxWithGrow)
                        OnChangingMinMax();
                }
            }
            if (bIncInd)
                IncIndex();
        }

        /// <summary>
        /// Completes an Add(val, false). Without this call, the next Add writes into the same slot.
        /// </summary>
        public void IncIndAfterAdd() {
            IncIndex();
        }

        /// <summary>
        /// Moves to the next slot. When the current buffer is full, TableGrow fires for that buffer
        /// before the position moves on, and then a new buffer of sizeBuff items is allocated. The
        /// outer array grows by sizeBuffBuff only when all its slots are used. With sizeBB = 4 and
        /// sizeB = 100, the 400th increment grows the outer array from 4 to 8 buffers.
        /// </summary>
        void IncIndex() {
            currInd[1]++;
            if (currInd[1] >= table[currInd[0]].Length) {
                OnTableGrow();
                currInd[0]++;
                currInd[1] = 0;
                if (currInd[0] >= table.Length) {
                    T[][] tempTable = table;
                    table = new T[tempTable.Length + sizeBuffBuff][];
                    Array.Copy(tempTable, table, tempTable.Length);
                }
                table[currInd[0]] = new T[sizeBuff];
            }
        }

        int Index2Index(int[] ind) {
            // Uses the same flat numbering as Count: {1, 30} with sizeBuff = 100 gives 130.
            return ind[0] * sizeBuff + ind[1];
        }

        public bool EventMinMaxWithGrow {
            get {
                return eventMinMaxWithGrow;
            }
            set {
                // Any assignment, even of the same value, raises ChangingMinMax once, so
                // subscribers get the current extremes when the mode changes.
                eventMinMaxWithGrow = value;
                OnChangingMinMax();
            }
        }

        /// <summary>
        /// Свойство, определяющее длину структурированных данных, сохраненных в буферах класса
        /// <see cref="SpecialTable{T}"/>.
        /// </summary>
        public int Count {
            get {
                // This relies on every buffer holding exactly sizeBuff items. With sizeBuff = 100
                // and position {2, 5}, Count is 205.
                return currInd[0]*sizeBuff + currInd[1];
            }
        }

        public T this[int i] {
            get {
                // With sizeBuff = 100, i = 250 maps to buffer 2, element 50. Positions after the
                // current one return new T() instead of throwing.
                int t = i / sizeBuff;                    // Номер внутреннего массива
                int j = i % sizeBuff;                    // Номер элемента во внутреннем массиве
                if (t > currInd[0])
                    return new T();
                else if (t == currInd[0] && j > currInd[1])
                    return new T();
                else
                    return table[t][j];
            }
        }

        /// <summary>
        /// Свойство, возвращающее значение последней занесенной записи.
        /// </summary>
        public T CurrVal {
            get {
                return lastVal;
            }
        }

        /// <summary>
        /// Свойство, возвращающее значение минимума добавленных в структуру данных записей.
        /// </summary>
        public T MinVal {
            get {
                return minVal;
            }
        }

        /// <summary>
        /// Свойство, возвращающее значение максимума добавленных в структуру данных записей.
        /// </summary>
        public T MaxVal {
            get {
                return maxVal;
            }
        }

        public int MinIndex {
            get {
                return Index2Index(minInd);
            }
        }

        public int MaxIndex {
            get {
                return Index2Index(maxInd);
            }
        }
    }
}
