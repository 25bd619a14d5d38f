/*
 * Handles part of a bill details view: select-all toggling, copying an identifier to the
 * clipboard, opening bill photos with the system's associated program, exporting the listed
 * details to an .xls file, and showing one photo in the image pane. Export builds a DataTable from
 * Details on the UI thread and asks for a file path. It then hands the table to ExcelHelper on a
 * background thread, which comes back to the dispatcher only to show an error. Photo display reads
 * Photos by index and picks the original file, the thumbnail, the Android path or the default
 * resource image, setting the visibility of the surrounding controls to match.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Microsoft.Win32;
using RALMETEC.Bill.Plugin.Models;
using RALMETEC.Bill.Plugin.Utils;
using RALMETEC.Frame;
using RALMETEC.Frame.UI;
using RALMETEC.Frame.Utils;

namespace RALMETEC.Bill.Plugin.Bill
{
    /// <summary>
    /// BillDetailsGUI.xaml 的交互逻辑
    /// </summary>
    public partial class BillDetailsGUI : UserControl, INotifyPropertyChanged
    {
        #region 绑定属性
        public bool IsSelectAll
        {
            get { return isSelectAll; }
            set
            {
                // Only the backing field and the items' flags change here; when Details is null
                // the value is stored and no item is touched.
                isSelectAll = value;
                if (Details != null)
                {
                    ///优化#改变反选，状态同时切换
                    Details.ForEach(t => t.IsSelect = value);
                }

            }
        }
        #endregion

        private void BtnCopyGUID_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as Button).Tag!= null)
            {
                // The button's Tag carries the value to copy; it is stored as Unicode text so it
                // pastes into any text field.
                Clipboard.SetData(DataFormats.UnicodeText, (sender as Button).Tag.ToString());
            }           
        }

        private void BtnOpenImage_Click(object sender, RoutedEventArgs e)
        {
            foreach (PhotoModel item in ((sender as Button).Tag as DolphinBillModel).Photos)
            {
                // Process.Start with a file path opens it in the program the system associates
                // with that file type, one launch per photo of the bill held in the button's Tag.
                System.Diagnostics.Process.Start(item.Path);
            }
        }

        private void ProcCardNumKeyDown(object sender, KeyEventArgs e)
        {
           
        }


        #region 点击事件
        /// <summary>
        /// 点击导出Excel
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnExportExcel_Click(object sender, RoutedEventArgs e)
        {
            // An empty list stops here with a modal warning owned by the hosting window, so no
            // file dialog opens.
            if (Details.Count <= 0)
            {
                WarnGUI warnGUI = new WarnGUI("导出失败,无数据!");
                this.Dispatcher.Invoke(() =>
                {
                    Window window = Window.GetWindow(this);
                    if (window != null)
                    {
                        warnGUI.Owner = window;
                    }
                    warnGUI.ShowDialog();
                });
                return;
            }
            //创建导出对象DataTable
            DataTable dt = new DataTable();
            // The column order must match the value order in the Rows.Add call below, since rows
            // are filled by position.
            dt.Columns.Add("编号");
            dt.Columns.Add("动海卡号");
            dt.Columns.Add("类型");
            dt.Columns.Add("到期提交/生成日期");
            dt.Columns.Add("提交日期");
            dt.Columns.Add("状态");
            dt.Columns.Add("描述");
            dt.Columns.Add("状态同步");
            // The first cell is the item's position plus one, so the third item gets "3". The date
            // column uses DueDate and falls back to the text before the first space of
            // GenerateTime when DueDate is empty; CreateTime is cut the same way.
            Details.ForEach(t => dt.Rows.Add((Details.IndexOf(t) + 1).ToString(), t.SecondaryKey, t.BillType, t.DueDate.IsEmpty() ? t.GenerateTime.Split(' ')[0] : t.DueDate, t.CreateTime.Split(' ')[0], t.FlowStatus, t.FlowDesc, t.StatusChange));
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "Execl files (*.xls)|*.xls";
            // The default file name starts with one of two query titles chosen by IsTransaction,
            // followed by a hyphen and the control's Tag.
            saveFileDialog.FileName = $"{(IsTransaction ? "交易失败单据查询" : "一卡通业务查询")}-{this.Tag}";

            if (saveFileDialog.ShowDialog() == true)
            {
                // The table is complete before this thread starts, so the worker reads only dt and
                // the chosen file name and never reads Details.
                Thread threadExpor = new Thread(new ParameterizedThreadStart(o =>
                {
                    //获取GUI界面展示的数据并生成datatable
                    //将获取到的datatable传递到Excel
                    if (!ExcelHelper.Instance.ExportToExcel(saveFileDialog.FileName, dt, IsTransaction))
                    {
                        // The worker thread cannot create WPF windows for this UI, so the failure
                        // dialog is built and shown through the dispatcher.
                        this.Dispatcher.Invoke(() =>
                        {
                            SysWarnGUI warn = new SysWarnGUI();
                            Window window = Window.GetWindow(this);
                            if (window != null)
                            {
                                warn.Owner = window;
                            }
                            warn.tbTitle.Text = "错误提示";
                            warn.tbMsg.Text = "导出失败";
                            warn.ShowDialog();
                        });
                    }
                }));
                // As a background thread it does not keep the process alive if the application
                // exits during an export.
                threadExpor.IsBackground = true;
                threadExpor.Start();
            }
        }

        /// <summary>
        /// 选择展示图片
        /// </summary>
        /// <param name="index"></param>
        /// <param name="type"></param>
        private void ChangeImage(int index, int type)
        {
            //隐藏所有的按钮隐藏
            ImgBtnShow(false, false, false, false, false);

            // Any exception while loading falls through to the catch below, which puts the default
            // resource image in place.
            try
            {
                //页面图片变化
                imageListsCanvas.Visibility = Visibility.Collapsed;
                imgSource.Visibility = Visibility.Visible;
                imageChange.Visibility = Visibility.Visible;
                DetailsChanges.Visibility = Visibility.Visible;
                if (type == 3)
                {
                    // For type 3 the original path is looked up again from the bill id and photo
                    // type before use, replacing what was stored on the photo.
                    Photos[index].OriginalImage = Operations.Instance.FindImageFile(Photos[index].BillId, Photos[index].PhotoType);
                }
                string path = Photos[index].OriginalImage;
                //图片为null情况下走的分支
                if (string.IsNullOrWhiteSpace(path))
                {
                    // Types 1 and 2 both show the same default resource image; with no image there
                    // is nothing to enlarge, so the enlarge, change, details and save controls are
                    // hidden.
                    if (type == 1)
                    {
                        //加载鲸船未登记图片
                        imgSource.Source = (ImageSource)App.Current.FindResource("ImgDefault");
                    }
                    else if (type == 2)
                    {
                        //加载公交车图片
                        imgSource.Source = (ImageSource)App.Current.FindResource("ImgDefault");
                    }
                    //最大化图标
                    imgEnlarge.Visibility = Visibility.Collapsed;
                    imageChange.Visibility = Visibility.Collapsed;
                    DetailsChanges.Visibility = Visibility.Collapsed;
                    btnSave.Visibility = Visibility.Collapsed;
                    imageListsCanvas.Visibility = Visibility.Collapsed;
                    imgSource.Visibility = Visibility.Visible;
                }
                else
                {
                    // For types 1 and 2 with a non-empty path only the enlarge icon is shown; the
                    // image source is not set in this branch.
                    imgEnlarge.Visibility = Visibility.Visible;
                }

                //保存图片为null情况下需要先进行图片文件匹配 如果匹配不到 则显示默认图
                if (type == 3)
                {
                    // When type 3 has no original path, the thumbnail is the fallback. For
                    // example, an empty OriginalImage and an existing ThumbnailImage shows the
                    // thumbnail with the enlarge and save controls hidden.
                    if (path.IsEmpty())
                    {
                        path = Photos[index].OriginalImage;
                        if (!File.Exists(path))
                        {
                            path = Photos[index].ThumbnailImage;
                        }
                        if (File.Exists(path))
                        {
                            imgSource.Source = (ImageSource)new BitmapImage(new Uri(System.IO.Path.GetFullPath(path)));
                        }
                        else
                        {
                            //加载鲸船未登记图片
                            imgSource.Source = (ImageSource)App.Current.FindResource("ImgDefault");
                        }
                        imgEnlarge.Visibility = Visibility.Collapsed;
                        imageChange.Visibility = Visibility.Collapsed;
                        DetailsChanges.Visibility = Visibility.Collapsed;
                        btnSave.Visibility = Visibility.Collapsed;
                        imageListsCanvas.Visibility = Visibility.Collapsed;
                        imgSource.Visibility = Visibility.Visible;

                    }
                    else
                    {
                        // A non-empty path that does not exist on disk leaves the current image
                        // source and the hidden buttons as they were.
                        if (File.Exists(path))
                        {
                            Size size = ImageHelper.Instance.GetImageSize(path);
                            // The size label reads width*height, for example 1920*1080.
                            lbImageSize.Content = size.Width + "*" + size.Height;
                            //隐藏或者展示按钮

                            //获取BitmapImage 设置页面展示的资源图
                            imgSource.Source = ImageHelper.Instance.GetBitmapImage(path);

                            //研编按钮可用权限
                            if (existCardMissionRole)
                            {
                                // The five image buttons are shown only when existCardMissionRole
                                // is set.
                                ImgBtnShow(true, true, true, true, true);
                            }
                            else
                            {
                                ImgBtnShow(false, false, false, false, false);
                            }
                            // EnableButton receives the whole photo list after visibility is
                            // decided.
                            EnableButton(Photos);
                        }
                    }
                }

            }
            catch
            {
                //加载鲸船未登记图片
                imgSource.Source = (ImageSource)App.Current.FindResource("ImgDefault");
            }

            //咨询全卡云图片的压缩路径得不到原始路径 从Android中获取原始路径 本地策略文件中对应的路径非原始路径
            if (Photos[index].Source == "Android" && !Photos[index].Path.IsEmpty())
            {
                // This runs after the try/catch whatever the type, so an existing Android file
                // path replaces the image and size label chosen above.
                if (File.Exists(Photos[index].Path))
                {
                    Size size = ImageHelper.Instance.GetImageSize(Photos[index].Path);
                    lbImageSize.Content = size.Width + "*" + size.Height;
                    imgSource.Source = ImageHelper.Instance.GetBitmapImage(Photos[index].Path);
                }
            }
        }
        #endregion
    }
}
