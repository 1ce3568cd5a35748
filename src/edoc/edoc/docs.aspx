<%@ Page Language="C#" MasterPageFile="~/edoc/Edoc.Master" Inherits="System.Web.UI.Page" %>
<asp:Content ContentPlaceHolderID="head" runat="server">
    <link rel="stylesheet" href="../node_modules/@ztree/ztree_v3/css/zTreeStyle/zTreeStyle.css" />
    <script src="../node_modules/@ztree/ztree_v3/js/jquery.ztree.core.min.js"></script>
</asp:Content>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
<div class="layui-row layui-col-space15">
    <div class="layui-col-md3"><ul id="tree" class="ztree"></ul></div>
    <div class="layui-col-md9">
        <blockquote class="layui-elem-quote">当前位置：<span id="curpath">/</span></blockquote>
        <div id="tools">
            <button type="button" class="layui-btn layui-btn-sm" data-need="design" data-root="1" data-pop="new.aspx?action=add&amp;treeid=">新建文件夹</button>
            <button type="button" class="layui-btn layui-btn-sm" data-need="design" data-pop="new.aspx?action=edit&amp;treeid=">编辑文件夹</button>
            <button type="button" class="layui-btn layui-btn-sm" data-need="design" data-pop="new.aspx?action=move&amp;treeid=">移动文件夹</button>
            <button type="button" class="layui-btn layui-btn-sm layui-btn-danger" data-need="design" data-pop="new.aspx?action=del&amp;treeid=">删除文件夹</button>
            <button type="button" class="layui-btn layui-btn-sm layui-btn-normal" data-need="design" data-pop="FolderSecurity.aspx?roletype=0&amp;treeid=">只读权限</button>
            <button type="button" class="layui-btn layui-btn-sm layui-btn-normal" data-need="design" data-pop="FolderSecurity.aspx?roletype=1&amp;treeid=">读写权限</button>
            <button type="button" class="layui-btn layui-btn-sm layui-btn-normal" data-need="design" data-pop="FolderSecurity.aspx?roletype=2&amp;treeid=">设计权限</button>
            <button type="button" class="layui-btn layui-btn-sm layui-btn-normal" data-need="design" data-pop="IsNotice.aspx?treeid=">邮件通知</button>
            <button type="button" class="layui-btn layui-btn-sm layui-btn-warm" data-need="write" data-pop="upload_large_file.aspx?treeid=">上传</button>
            <button type="button" class="layui-btn layui-btn-sm layui-btn-warm" data-need="write" data-root="1" onclick="moveItems()">移动</button>
        </div>
        <div id="list"></div>
    </div>
</div>
<script>
    var tree, cur, listUrl, ROOT = { id: 0, name: '/', url: '#' };
    $.ajaxSetup({ cache: false });

    // layer iframe popup; dialogs call it on their parent too
    function Pop(url, w, h, title) {
        var px = function (v, d) { return typeof v == 'number' ? v + 'px' : (v || d); };
        return layer.open({ type: 2, title: title || ' ', content: url, maxmin: true, area: [px(w, '700px'), px(h, '520px')] });
    }

    // location hash "#/a/b" (or "#/a/b/") decoded, without the trailing "/"
    function hashPath() {
        var h = location.hash || '#';
        try { h = decodeURIComponent(h); } catch (e) { }
        return h.replace(/\/+$/, '') || '#';
    }

    // children of a tree node (null: the root), loading them first when needed
    function loadChildren(node, cb) {
        var kids = function () { return (node ? node.children : tree.getNodes()) || []; };
        if (node && node.isParent && !node.zAsync) return tree.reAsyncChildNodes(node, 'refresh', false, function () { cb(kids()); });
        if (node) tree.expandNode(node, true);
        cb(kids());
    }

    // walk the tree from the root by the names in the hash, then show the deepest folder found
    function openPath() {
        var names = hashPath().substring(1).split('/').filter(Boolean), node = null;
        (function step(i) {
            loadChildren(node, function (kids) {
                var next = i < names.length && kids.filter(function (k) { return k.name == names[i]; })[0];
                if (next) { node = next; return step(i + 1); }
                node ? tree.selectNode(node) : tree.cancelSelectedNode();
                show(node);
            });
        })(0);
    }

    // a sub folder clicked in the list: select its node under the current one
    function openChild(id) {
        loadChildren(cur.tId ? cur : null, function (kids) {
            var n = kids.filter(function (k) { return k.id == id; })[0];
            if (!n) return show({ id: id, name: '', url: cur.url });
            tree.selectNode(n);
            show(n);
            location.hash = n.url;
        });
    }

    function show(node) {
        cur = node || ROOT;
        $('#curpath').text(cur.url.substring(1) || '/');
        loadList('../m/default.aspx?id=' + cur.id);
    }

    // the folder's list, taken from m/default.aspx's #mlist; rights and download flag come with it
    function loadList(url) {
        listUrl = url;
        $('#list').load(url + ' #mlist', function () {
            var m = $('#mlist'), down = m.attr('data-download') == '1';
            $('#tools [data-need]').each(function () {
                var b = $(this);
                b.toggle(m.attr('data-' + b.attr('data-need')) == '1' && (cur.id != 0 || b.attr('data-root') == '1'));
            });
            m.find('tr[data-id]').each(function () { $(this).find('.acts').html(actionLinks(this.dataset, down)); });
        });
    }

    var PDF_EXT = /^\.?(docx?|xlsx?|pptx?|dwg)$/i;
    var ACTS = {
        preview: ['预览', function (d) { window.open('preview.aspx?id=' + d.id + '&guid=' + d.guid); }],
        down: ['下载', function (d) { location.href = 'binn.aspx?id=' + d.id + '&guid=' + d.guid + '&down=1'; }],
        pdf: ['PDF预览', function (d) { window.open((/dwg$/i.test(d.ext) ? 'use_pdf_preivew_dwg.aspx' : 'use_pdf_preivew.aspx') + '?id=' + d.id + '&guid=' + d.guid); }],
        rename: ['重命名', function (d) { Pop('rename.aspx?id=' + d.id + '&isfolder=' + (d.folder ? 1 : 0) + '&treeid=' + cur.id, 500, 300, '重命名'); }],
        tag: ['标签', function (d) { Pop('tag.aspx?id=' + d.id, 600, 450, '标签'); }],
        update: ['更新', function (d) { Pop('UpdateDoc.aspx?id=' + d.id + '&treeid=' + cur.id, 600, 450, '更新'); }],
        log: ['历史', function (d) { Pop('doc_viewlog.aspx?id=' + d.id, 800, 500, '历史'); }]
    };

    function actionLinks(d, down) {
        var names = d.folder ? ['rename'] : ['preview'].concat(down ? ['down'] : [], PDF_EXT.test(d.ext) ? ['pdf'] : [], ['rename', 'tag', 'update', 'log']);
        return names.map(function (a) { return '<a class="layui-btn layui-btn-xs layui-btn-primary" data-act="' + a + '">' + ACTS[a][0] + '</a>'; }).join('');
    }

    // the checked files and folders to ../javascript/movefile.aspx
    function moveItems() {
        var ids = function (n) { return $('#list input[name=' + n + ']:checked').map(function () { return this.value; }).get().join(','); };
        var f = ids('fileids'), d = ids('folderids');
        if (!f && !d) return layer.msg('请先勾选文件或文件夹');
        Pop('../javascript/movefile.aspx?fileids=' + f + '&folderids=' + d, 500, 300, '移动');
    }

    // called by rename.aspx after a rename
    function rename(id, isfolder, newname, ext) {
        var n = isfolder == '1' && tree.getNodeByParam('id', id);
        if (n) {
            n.name = newname;
            (function fix(x) {   // the node's hash path and its loaded sub folders'
                var p = x.getParentNode();
                x.url = (p ? p.url : '#') + '/' + x.name;
                (x.children || []).forEach(fix);
            })(n);
            tree.updateNode(n);
            $('#curpath').text(cur.url.substring(1) || '/');
            if (cur.tId && hashPath() != cur.url) location.hash = cur.url;
        }
        loadList(listUrl);
    }

    $('#tools').on('click', '[data-pop]', function () { Pop($(this).attr('data-pop') + cur.id, 800, 600, $(this).text()); });
    $('#list').on('click', '[data-act]', function () { ACTS[$(this).attr('data-act')][1]($(this).closest('tr')[0].dataset); })
        .on('click', 'a.folder', function () { openChild($(this).closest('tr').attr('data-id')); return false; })
        .on('click', '.pager a', function () {
            var h = $(this).attr('href') || '';
            if (h.indexOf('?') >= 0) loadList('../m/default.aspx' + h.substring(h.indexOf('?')));
            return false;
        });
    $(window).on('hashchange', function () { if (hashPath() != cur.url) openPath(); });

    cur = ROOT;
    tree = $.fn.zTree.init($('#tree'), {
        async: { enable: true, url: 'ajax_getfolder.aspx', autoParam: ['id'] },
        data: { key: { url: 'nolink' } },   // node.url is the hash path, not a link
        callback: {
            onAsyncSuccess: function (e, treeId, node) { if (!node) openPath(); },
            onClick: function (e, treeId, node) { show(node); location.hash = node.url; }
        }
    });
</script>
</asp:Content>
