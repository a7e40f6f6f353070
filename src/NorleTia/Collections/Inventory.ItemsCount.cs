namespace NorleTia.Collections {

    public partial class Inventory<Tk> {
        /// <summary>
        /// The sum of all counts, e.g. 2 of one item and 3 of another give 5.
        /// </summary>
        int getItemsCount() {
            int sum = 0;
            foreach (var item in _container) {
                sum += (int)item.Value;
            }
            return sum;
        }
    }

}
