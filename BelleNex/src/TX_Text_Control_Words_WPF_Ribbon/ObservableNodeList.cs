/*
 * A Node holds a title and a selection flag. ObservableNodeList's ToString joins the titles of
 * selected nodes with ", ".
 */
using System.Collections.ObjectModel;
using System.Text;

namespace TX_Text_Control_Words_WPF_Ribbon
{
    public class Node
    {
        public Node(string title)
        {
            this.Title = title;
        }

        public string Title { get; set; }
        public bool IsSelected { get; set; }
    }

    public class ObservableNodeList : ObservableCollection<Node>
    {
        public ObservableNodeList()
        {
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            foreach (Node node in this.Items)
            {
                if (node.IsSelected)
                {
                    builder.Append(node.Title);
                    builder.Append(", ");
                }
            }
            // Trims the trailing separator, so "A, B, " becomes "A, B"; when no node is selected
            // the result is empty.
            if (builder.Length >= 2)
            {
                builder.Length -= 2;
            }
            return builder.ToString();
        }
    }
}
